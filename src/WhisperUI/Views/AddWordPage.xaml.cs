using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Windows.Storage.Pickers;
using WinRT.Interop;

namespace WhisperUI
{
    public sealed partial class AddWordPage : Page
    {
        public AddWordPageViewModel VM = IOC.Container.GetInstance<AddWordPageViewModel>();
        public AddWordPage()
        {
            this.InitializeComponent();
            VM.GetXamlRootCallback = () => XamlRoot!;
            VM.GetTextCallback = () => editor.Text;
            VM.SetTextCallback = c => editor.Text = c;
        }

    }

    public class AddWordPageViewModel : dalnefen.Toolkit14.ViewModelBase
    {
        public Func<Microsoft.UI.Xaml.XamlRoot>? GetXamlRootCallback;
        public AddWordPageViewModel(INavigation navigation, dalnefen.Toolkit14.ICustomEvent customEvent)
        {
            Navigation = navigation;
            this.customEvent = customEvent;
            this.UseLocalDispather = true;
            this.InitCommands();

        }

        public INavigation Navigation { get; }
        public XamlCommand<string> PickFileCommand;
        public XamlCommand<string> ConvertCommand;
        public XamlCommand<string> TranslateCommand;
        public Func<string>? GetTextCallback;
        public Action<string>? SetTextCallback;

        public string? SuggestFile { get; set; }

        void InitCommands()
        {
            TranslateCommand = new XamlCommand<string>(async (_) =>
            {
                using var op = customEvent.StartOp("AddWordPageViewModel_TranslateCommand");
            });

            ConvertCommand = new XamlCommand<string>(async (_) =>
            {
                using var op = customEvent.StartOp("AddWordPageViewModel_ConvertCommand");
            });

            PickFileCommand = new XamlCommand<string>(async (_) =>
            {
                using var op = customEvent.StartOp("AddWordPageViewModel_PickFileCommand");
                var text = GetTextCallback!().Trim();
                bool create = false;
                var df = Word.Load(text);

                if (df == null)
                {
                    create = true;
                    df = Word.Create(text);
                }

                df.Save();

                op.AddUpdate("newword", text);
                SetTextCallback!(string.Empty);
                await WinUI3Helper.DisplayDialogAsync(GetXamlRootCallback!(), df.Name, create.ToString());
            });
        }

        public override async Task LoadAsync() { }


        object? _item;
        private readonly dalnefen.Toolkit14.ICustomEvent customEvent;

        public object? SelectedItem
        {
            get => _item;
            set => Set(nameof(SelectedItem), ref _item, value);
        }
    }
}
