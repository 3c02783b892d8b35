using System.Windows.Input;

/// <summary>An ICommand over an action; it can execute while CanBeExecute holds (true by default).</summary>
public class SimpleCommand : ICommand
{
    readonly Action<object> _execute;
    bool _canBeExecute = true;

    public SimpleCommand(Action<object> execute)
    {
        _execute = execute;
    }

    public event EventHandler CanExecuteChanged;

    /// <summary>Whether the command can execute; setting it tells the bound controls.</summary>
    public bool CanBeExecute
    {
        get => _canBeExecute;
        set
        {
            _canBeExecute = value;
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    public bool CanExecute(object parameter) => _canBeExecute;

    public void Execute(object parameter) => _execute(parameter);
}
