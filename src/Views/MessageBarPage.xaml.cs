/*
 * Shows a page bound to a view model taken from the IOC container, loads that model once the page
 * has loaded, and passes MaxLines through to it.
 */
namespace WhisperUI
{
    public sealed partial class MessageBarPage : global::Microsoft.UI.Xaml.Controls.Page, global::System.ComponentModel.INotifyPropertyChanged
    {
        public event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public MessageBarControlViewModel VM = IOC.Container.GetInstance<MessageBarControlViewModel>();
        public MessageBarPage()
        {
            // Set before InitializeComponent so that bindings made there resolve against VM.
            this.DataContext = VM;
            this.InitializeComponent();
            this.Loaded += Control_Loaded;
        }
        private async void Control_Loaded(object sender, Microsoft.UI.Xaml.RoutedEventArgs e)
        {
            // Runs every time Loaded fires, not only the first time.
            await VM.LoadAsync();
        }
        /// <summary>
        /// Holds no value of its own; it reads and writes VM.MaxLines.
        /// </summary>
        public int MaxLines
        {
            get
            {
                return VM.MaxLines;
            }

            set
            {
                VM.MaxLines = value;

            }
        }
    }
}
