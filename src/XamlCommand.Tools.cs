using System.Windows.Input;

/// <summary>An ICommand whose parameter is typed; it can always execute.</summary>
public partial class XamlCommand<T> : ICommand
{
    readonly Action<T> _execute;

    public XamlCommand(Action<T> execute)
    {
        _execute = execute;
    }

    public event EventHandler CanExecuteChanged { add { } remove { } }

    public bool CanExecute(object parameter) => true;

    public void Execute(object parameter) => _execute(parameter is T value ? value : default);
}
