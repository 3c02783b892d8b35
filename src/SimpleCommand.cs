using System.Windows.Input;

/// <summary>An ICommand over an action; it can always execute.</summary>
public class SimpleCommand : ICommand
{
    readonly Action<object> _execute;

    public SimpleCommand(Action<object> execute)
    {
        _execute = execute;
    }

    public event EventHandler CanExecuteChanged { add { } remove { } }

    public bool CanExecute(object parameter) => true;

    public void Execute(object parameter) => _execute(parameter);
}
