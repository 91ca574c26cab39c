using System;

namespace Veldario.SoltaVel.Modules.Api
{
    /// <summary>
    /// Стандартная команда ViewModel
    /// </summary>
    public class RelayViewModelCommand<T> : IViewModelCommand
    {
        /// <summary>
        /// Null means no availability condition was given; CanExecute then falls back to whether an
        /// execute delegate exists.
        /// </summary>
        private readonly Func<T, bool> canExecute;
        private readonly Action<T> execute;

        /// <summary>
        /// Команда, которая всегда доступна
        /// </summary>
        public RelayViewModelCommand(Action<T> execute)
        {
            this.execute = execute;
            canExecute = null;
        }

        /// <summary>
        /// Команда
        /// </summary>
        /// <param name="execute">делегат исполнения</param>
        /// <param name="canExecute">делегат-условие выполнения</param>
        public RelayViewModelCommand(Action<T> execute, Func<T, bool> canExecute)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }

        /// <summary>
        /// Starts with an empty handler, so raising the event needs no null check even with no
        /// subscribers.
        /// </summary>
        public event EventHandler CanExecuteChanged = delegate { };

        /// <summary>
        /// Доступна ли команда
        /// </summary>
        /// <param name="parameter">параметр</param>
        public bool CanExecute(object parameter)
        {
            // With no condition, the command is available exactly when there is something to
            // execute.
            if (canExecute == null)
                return (execute != null);

            // The parameter is cast to T, so a parameter of another type throws
            // InvalidCastException here rather than returning false.
            return canExecute((T) parameter);
        }

        /// <summary>
        /// Выполнить
        /// </summary>
        /// <param name="parameter">параметр</param>
        public void Execute(object parameter)
        {
            // There is no CanExecute check here; callers rely on the UI asking CanExecute first.
            execute((T) parameter);
        }

        /// <summary>
        /// Известить, что состояние команды изменилось
        /// </summary>
        protected void RaiseCanExecuteChanged()
        {
            CanExecuteChanged(this, new EventArgs());
        }
    }

    /// <summary>
    /// Стандартная команда ViewModel
    /// </summary>
    public class RelayViewModelCommand : IViewModelCommand
    {
        private readonly Func<bool> canExecute;
        private readonly Action execute;
        /// <summary>
        /// Last result seen by CanExecute. It starts as false, so the first call that returns true
        /// raises CanExecuteChanged once.
        /// </summary>
        private bool oldCanExecute;

        /// <summary>
        /// Команда
        /// </summary>
        /// <param name="execute">делегат исполнения</param>
        /// <param name="canExecute">делегат-условие выполнения</param>
        public RelayViewModelCommand(Action execute, Func<bool> canExecute)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }

        /// <summary>
        /// Команда, которая всегда доступна
        /// </summary>
        public RelayViewModelCommand(Action execute)
            : this(execute, () => true)
        {
        }

        public event EventHandler CanExecuteChanged = delegate { };

        /// <summary>
        /// Доступна ли команда
        /// </summary>
        /// <param name="parameter">параметр</param>
        public bool CanExecute(object parameter)
        {
            // CanExecuteChanged is raised only when the result differs from the previous call.
            // Repeated polling with the same answer stays silent.
            bool can = CanExecuteImpl();
            if (can != oldCanExecute)
            {
                oldCanExecute = can;
                RaiseCanExecuteChanged();
            }

            return can;
        }

        /// <summary>
        /// Выполнить
        /// </summary>
        /// <param name="parameter">параметр</param>
        public void Execute(object parameter)
        {
            execute();
        }

        /// <summary>
        /// Известить, что состояние команды изменилось
        /// </summary>
        protected void RaiseCanExecuteChanged()
        {
            CanExecuteChanged(this, new EventArgs());
        }

        private bool CanExecuteImpl()
        {
            if (canExecute == null)
                return (execute != null);

            return canExecute();
        }
    }
}
