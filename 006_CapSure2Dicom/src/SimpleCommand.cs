using System;
using System.Windows.Input;

namespace CapSure2.Dicom
{
    /// <summary>
    /// A simple command implementation that takes Action delegates for Execute and CanExecute.
    /// </summary>
    public class SimpleCommand : ICommand
    {
        /// <summary>
        /// Whether the command can execute.
        /// </summary>
        public Predicate<object> CanExecuteDelegate
        {
            get;
            set;
        }

        /// <summary>
        /// The execution logic.
        /// </summary>
        public Action<object> ExecuteDelegate
        {
            get;
            set;
        }

        #region ICommand Members

        /// <summary>
        /// With no CanExecuteDelegate the command is always enabled.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            if (CanExecuteDelegate != null)
            {
                return (CanExecuteDelegate(parameter));
            }
            else              // if there is no can execute default to true
            {
                return (true);
            }
        }
        /// <summary>
        /// Handlers go to CommandManager.RequerySuggested, so WPF re-queries CanExecute after its
        /// own input events. That event holds handlers weakly, so the subscriber must keep its
        /// delegate alive.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        /// <summary>
        /// With no ExecuteDelegate this does nothing rather than throw.
        /// </summary>
        public void Execute(object parameter)
        {
            if (ExecuteDelegate != null)
            {
                ExecuteDelegate(parameter);
            }
        }
        #endregion
    }
}
