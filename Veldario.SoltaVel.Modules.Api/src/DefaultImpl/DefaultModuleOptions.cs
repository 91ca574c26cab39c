/*
 * Wraps a view model that a factory builds once, together with a title and an auxiliary flag, and
 * exposes them through IModuleOptions. The short constructor falls back to the type name of T as
 * the title and false for the flag. A factory that throws is logged, and the view model is left at
 * default(T), which is null for a reference type.
 */
using System;
using System.ComponentModel;
using NLog;

namespace Veldario.SoltaVel.Modules.Api.DefaultImpl
{
    public class DefaultModuleOptions<T> : IModuleOptions
        where T : INotifyPropertyChanged
    {
        private readonly T viewModel;
        private string title;
        private bool isAuxiliary;

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        
        /// <summary>
        /// For example, with T named OptionsViewModel the title becomes "OptionsViewModel".
        /// </summary>
        public DefaultModuleOptions(Func<T> viewModelFactory)
            : this(viewModelFactory, typeof(T).Name, false)
        {
        }

        public DefaultModuleOptions(Func<T> viewModelFactory, string title, bool isAuxiliary)
        {
            try
            {
                this.viewModel = viewModelFactory();
            }
            catch (Exception e)
            {
                if (Logger.IsErrorEnabled)
                    Logger.ErrorException("Error creating options viewmodel of type " + typeof (T) + ":", e);
                // The exception is swallowed, so construction still succeeds and callers of
                // GetViewModel must handle the default value.
                this.viewModel = default(T);
            }
            Title = title;
            IsAuxiliary = isAuxiliary;
        }

        public string Title
        {
            get { return this.title; }
            private set { this.title = value; }
        }

        public bool IsAuxiliary
        {
            get { return this.isAuxiliary; }
            private set { this.isAuxiliary = value; }
        }

        public INotifyPropertyChanged GetViewModel()
        {
            return viewModel;
        }
    }
}
