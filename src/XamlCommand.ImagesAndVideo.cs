using System.Windows.Input;

// Partial piece (brief rule 2) of the gallery's XamlCommand<T>: an ICommand over an action on its typed parameter.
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
