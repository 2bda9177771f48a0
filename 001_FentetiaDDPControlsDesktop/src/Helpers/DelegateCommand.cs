/*
 * Adapts an action and an optional predicate to ICommand for binding. CanExecute ignores its
 * parameter and calls the predicate, which defaults to always true.
 */
using System;
using System.Windows.Input;

namespace Fentetia.DDP.Controls_Desktop.Helpers
{
    public class DelegateCommand : ICommand
    {
        Action<object> executeAction;
        Func<bool> canExecuteFunc;

        public DelegateCommand(Action<object> executeAction) : this(executeAction, () => true) {}

        public DelegateCommand(Action<object> executeAction, Func<bool> canExecuteFunc)
		{
			this.canExecuteFunc = canExecuteFunc;
			this.executeAction = executeAction;
		}
        
        public bool CanExecute(object parameter)
        {
            return canExecuteFunc();
        }

        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// Nothing raises this automatically; call it after the predicate's inputs change so bound
        /// controls ask again.
        /// </summary>
        public void RaiseCanExecuteChanged()
        {
            if(CanExecuteChanged != null) CanExecuteChanged(this, EventArgs.Empty);
        }

        public void Execute(object parameter)
        {
            executeAction(parameter);
        }
    }
}
