// Stand-in for Prism's DelegateCommand: runs its action; it can always execute.
using System;
using System.Windows.Input;

namespace Prism.Commands
{
    public abstract class DelegateCommandBase : ICommand
    {
        public event EventHandler CanExecuteChanged { add { } remove { } }

        /// <summary>
        /// This is always true and CanExecuteChanged never fires, whereas Prism's DelegateCommand
        /// can take a canExecute predicate.
        /// </summary>
        public bool CanExecute(object parameter) => true;

        public abstract void Execute(object parameter);
    }

    public class DelegateCommand : DelegateCommandBase
    {
        private readonly Action executeMethod;

        public DelegateCommand(Action executeMethod) => this.executeMethod = executeMethod;

        public override void Execute(object parameter) => executeMethod();
    }

    public class DelegateCommand<T> : DelegateCommandBase
    {
        private readonly Action<T> executeMethod;

        public DelegateCommand(Action<T> executeMethod) => this.executeMethod = executeMethod;

        public override void Execute(object parameter) => executeMethod((T)parameter);
    }
}
