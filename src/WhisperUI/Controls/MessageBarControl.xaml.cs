using System.ComponentModel;

namespace WhisperUI;

public sealed partial class MessageBarControl : Page, INotifyPropertyChanged
{
    public MessageBarControlViewModel VM = IOC.Container.GetInstance<MessageBarControlViewModel>();
    public event PropertyChangedEventHandler? PropertyChanged;

    public int  MaxLines
    {
        get => VM.MaxLines;
        set
        {
            VM.MaxLines = value;
        }
    }

    public MessageBarControl()
    {
        DataContext = VM;
        InitializeComponent();
        Loaded += Control_Loaded;
    }

    private async void Control_Loaded(object sender, RoutedEventArgs e)
    {
        await VM.LoadAsync();
    }
}
