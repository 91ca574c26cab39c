/*
 * Shows a component's attachments, forms and tasks as linked items, leaving out the item whose
 * full rec id equals the one given at construction. Reset looks the component up again by RecId in
 * a File, builds a new ComponentItemCollection and raises change notifications for all three
 * lists. Each list property returns a deferred query, so every enumeration creates fresh
 * RelatedElementViewModel objects. Each of those objects sends a SelectFileItemMessage through the
 * shared messenger.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Veldario.SoltaVel.Modules.Api.Annotations;
using Veldario.SoltaVel.Modules.Api.Entities;
using Veldario.SoltaVel.Modules.Api.Entities.Components;
using Component = Veldario.SoltaVel.Modules.Api.Entities.Components.Component;

namespace Veldario.SoltaVel.Modules.Api.UI
{
    public class RelatedItemsViewModel : INotifyPropertyChanged
    {
        private ComponentItemCollection _items;
        private Component _component;
        private readonly string _myFullRecId;
        private readonly IUiMessenger _messenger;

        public RelatedItemsViewModel(Component component, string myFullRecId, IUiMessenger messenger)
        {
            _component = component;
            _myFullRecId = myFullRecId;
            _messenger = messenger;
            // The first Reset uses the component's own File, which fills _items.
            if (_component != null) Reset(component.File);
        }

        public IEnumerable<RelatedElementViewModel> RelatedAttachments
        {
            get
            {
                // The filter and the conversion both run when the result is enumerated, not when
                // the property is read.
                return FetchRelatedFileItems(_items.AttachmentViewModels.Where(item => item.FullRecId != _myFullRecId));
            }
        }

        public IEnumerable<RelatedElementViewModel> RelatedForms
        {
            get
            {
                return FetchRelatedFileItems(_items.FormViewModels.Where(item => item.FullRecId != _myFullRecId));
            }
        }

        public IEnumerable<RelatedElementViewModel> RelatedTasks
        {
            get
            {
                return
                    FetchRelatedFileItems(_items.TaskViewModels.Where(item => item.FullRecId != _myFullRecId));
            }
        }

        public void Reset(File file)
        {
            // Without a starting component there is no RecId to look up, so the view model never
            // tracks one.
            if (_component == null) return;
            // The lookup by RecId makes the lists follow this component's version in the new file.
            _component = file.GetComponentById(_component.RecId);
            // A new collection is needed because ComponentItemCollection keeps its lists once
            // computed.
            _items = new ComponentItemCollection(_component);
            // Names are passed explicitly, because CallerMemberName would supply "Reset".
            OnPropertyChanged("RelatedAttachments");
            OnPropertyChanged("RelatedForms");
            OnPropertyChanged("RelatedTasks");
        }

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // Copying the handler first means a subscriber that detaches between the null check
            // and the call cannot cause a null invocation.
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        private IEnumerable<RelatedElementViewModel> FetchRelatedFileItems(
               IEnumerable<FileItemViewModelBase> items)
        {
            // Every item takes the component's FileId, not one of its own. The object initializer
            // replaces the default command with one that receives the item as its parameter.
            return
                  items.Select(item => new RelatedElementViewModel(item.FullRecId, _component.FileId, item.Name, _messenger)
                  {
                      Command = new RelayViewModelCommand<RelatedElementViewModel>(OpenViewModelCommand)
                  });
        }

        /// <summary>
        /// Sends the same message as RelatedElementViewModel.OpenLink, but takes the item from the
        /// command parameter.
        /// </summary>
        private void OpenViewModelCommand(RelatedElementViewModel item)
        {
            _messenger.Send(new SelectFileItemMessage() { FullRecId = item.FullRecId, FileId = item.FileId });
        }
    }
}
