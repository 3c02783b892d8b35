using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Newtonsoft.Json;
using System.Collections.ObjectModel;
using System.Net.Http;
using System.Windows.Input;
using Windows.ApplicationModel.DataTransfer;

namespace WhisperUI;

public sealed partial class ChatPage : Page
{
    #region Declarations

    string _inputMessage;
    public ICommand SendCommand { get; set; }
    public ICommand ResetCommand { get; set; }
    public string InputMessage
    {
        get { return _inputMessage; }
        set
        {
            if (value.EndsWith('\r') || value.EndsWith("\r\n") || value.EndsWith(Environment.NewLine))
            {
                DispatcherQueue.TryEnqueue(() =>
                {
                    SendCommand?.Execute(null);
                });
            }
            else
            {
                _inputMessage = value;
            }
        }
    }
    private ObservableCollection<MessageItem> Messages = [];
    #endregion Declarations

    #region Constructor

    public ChatPage()
    {
        var resetCommand = new XamlUICommand();
        resetCommand.ExecuteRequested += async (a, b) =>
        {
            ClearMessageInput();
            Messages.Clear();
        };
        ResetCommand = resetCommand;
        var sendCommand = new XamlUICommand();
        sendCommand.ExecuteRequested += async (a, b) =>
        {
            if (!string.IsNullOrEmpty(InputMessage))
            {
                var message = InputMessage;
                ClearMessageInput();
                Messages.Add(new MessageItem() { Message = message });

                try
                {
                    string url = IOC.Container.GetInstance<IAppSettings>().ChatServiceUrl;
                    var httpClient = new HttpClient();
                    var response = await httpClient.PostAsync(url, new StringContent(JsonConvert.SerializeObject(Messages.ToArray())));
                    var r = await response.Content.ReadAsStringAsync();
                    Messages.Add(new MessageItem() { Message = r, IsSystemMessage = true });
                }
                catch (Exception ex)
                {
                    Messages.Add(new MessageItem() { Message = ex.Message, IsSystemMessage = true });
                }
            }
        };
        SendCommand = sendCommand;
        this.InitializeComponent();
    }

    private void ClearMessageInput()
    {
        InputMessage = string.Empty;
        inputBox.Text = string.Empty;
    }
    #endregion Constructor

}
