using CliWrap;
using CliWrap.EventStream;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Navigation;
using Newtonsoft.Json.Linq;
using System;
using System.ComponentModel;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Foundation.Collections;

namespace WhisperUI
{
    [DisplayName("Powershell")]
    [SoftDeckCategory("System")]
    public sealed partial class SoftDeckPluginPowershellControl : UserControl, ISoftDeckPluginItemExecuter, ISoftDeckPluginItemSaver, ISoftDeckPluginItem, INotifyPropertyChanged, ISoftDeckPluginItemLoader
    {
        public SoftDeckPluginPowershellControl()
        {
            this.InitializeComponent();
            this.RegisterPropertyChangedCallback(TitleProperty, new DependencyPropertyChangedCallback((a, b) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Title)))));
            this.RegisterPropertyChangedCallback(PressedScriptProperty, new DependencyPropertyChangedCallback((a, b) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(PressedScript)))));
        }
        private JObject _payload;
        public string Id { get; set; }
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(string), typeof(SoftDeckPluginPowershellControl), new PropertyMetadata(null));
        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set { SetValue(TitleProperty, value); }
        }
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register("Source", typeof(object), typeof(SoftDeckPluginPowershellControl), new PropertyMetadata(null));
        public object Source
        {
            get => GetValue(SourceProperty);
            set
            {
                SetValue(SourceProperty, value);
            }
        }
        public static readonly DependencyProperty PressedScriptProperty = DependencyProperty.Register("PressedScript", typeof(string), typeof(SoftDeckPluginPowershellControl), new PropertyMetadata(null));
        public string PressedScript {
            get => (string)GetValue(PressedScriptProperty);
            set { SetValue(PressedScriptProperty, value); }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public async Task ExecuteAsync()
        {
            if (PressedScript.IsNotEmptyItems())
            {
                StringBuilder stdOutBuffer = new StringBuilder();
                StringBuilder stdErrBuffer = new StringBuilder();
                try
                {
                    await Cli.Wrap(IOC.Container.GetInstance<IAppSettings>().PowerShellPath)
                        .WithArguments(new[] { "-Command", PressedScript })
                        .WithStandardOutputPipe(CliWrap.PipeTarget.ToStringBuilder(stdOutBuffer, Encoding.UTF8 ?? Console.OutputEncoding))
                        .WithStandardErrorPipe(CliWrap.PipeTarget.ToStringBuilder(stdErrBuffer, Encoding.UTF8 ?? Console.OutputEncoding))
                        .WithValidation(CliWrap.CommandResultValidation.None)
                        .ExecuteAsync();

                }
                catch (TaskCanceledException) { }
                catch (OperationCanceledException) { }
            }
        }

        public async Task<string> SaveAsync(SoftDeckLocation location, SoftDeckPluginItem plugin)
        {
            return new
            {
                Id,
                Title,
                PressedScript,
                location,
                plugin
            }.ToJSONString(true, true);
        }

        public async Task LoadAsync(JObject json, SoftDeckPluginItemHandler handler)
        {
            if (json != null)
            {
                _payload = json;
                string script = json.GetStringValue("PressedScript");
                string title = json.GetStringValue("Title");
                string Id = json.GetStringValue("Id");

                this.Title = title;
                handler.SetupTextCallback?.Invoke(title);
                this.PressedScript = script;
                this.Id = Id;

            }
        }
        public JObject GetPayload() => _payload;
    }
}
