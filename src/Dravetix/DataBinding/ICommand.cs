/*
 * Commands a button can bind to: RelayCommand wraps a delegate to run and an optional guard that
 * decides whether it may run.
 */
using System;

namespace Dravetix.DataBinding
{
    /// <summary>
    /// An action a button binds to.
    /// </summary>
    public interface ICommand
    {
        bool CanExecute();

        void Execute();
    }

    public class RelayCommand : ICommand
    {
        private readonly Action execute;
        private readonly Func<bool> canExecute;

        public RelayCommand(Action execute, Func<bool> canExecute = null)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }

        public bool CanExecute()
        {
            return canExecute == null || canExecute();
        }

        public void Execute()
        {
            // Execute checks the guard itself, so calling it while disabled does nothing; a null
            // guard means always enabled.
            if (CanExecute())
            {
                execute();
            }
        }
    }
}
