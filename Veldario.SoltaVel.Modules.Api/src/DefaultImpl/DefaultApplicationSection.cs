/*
 * Describes a section of the application by its order and title. Its view model is built lazily by
 * the factory on first read, unless one is assigned first.
 */
using System;

namespace Veldario.SoltaVel.Modules.Api.DefaultImpl
{
    public class DefaultApplicationSection : IApplicationSection
    {
        private readonly double order;
        private readonly string title;
        private readonly Func<object> viewModelFactory;
        private object viewModel;

        public DefaultApplicationSection(Func<object> viewModelFactory,double order, string title)
        {
            this.viewModelFactory = viewModelFactory;
            this.order = order;
            this.title = title;
        }

        public double Order { get { return order; } }

        public string Title { get { return title; } }

        public object ViewModel
        {
            // The factory runs on the first read and its result is cached. If the factory returns
            // null, it runs again on the next read.
            get { return viewModel ?? (viewModel = viewModelFactory.Invoke()); }
            set { viewModel = value; }
        }

        public override string ToString()
        {
            // A null title is shown as "?".
            return Title ?? "?";
        }
    }
}
