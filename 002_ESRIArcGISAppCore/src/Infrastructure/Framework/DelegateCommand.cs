/*
 * Wraps an action as a command that is always executable, handing the command parameter straight
 * to the action.
 */
using System;
using System.Windows.Input;

namespace ESRI.ArcGIS.AppCore.Infrastructure.Framework
{
    public class DelegateCommand : ICommand
    {
        private readonly Action<object> _execute;

        public DelegateCommand(Action<object> execute)
        {
            _execute = execute;
        }

        /// <summary>
        /// Add and remove do nothing, so listeners never hear a change; CanExecute is fixed at true
        /// anyway.
        /// </summary>
        event EventHandler ICommand.CanExecuteChanged { add { } remove { } }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            _execute(parameter);
        }
    }
}
