namespace WhisperUI;

using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

public sealed partial class ChatImageBubbleControl : UserControl
{
  public static readonly DependencyProperty MessageProperty = DependencyProperty.Register("Message", typeof(MessageItem), typeof(ChatImageBubbleControl), new PropertyMetadata(null));

  public ChatImageBubbleControlViewModel VM = IOC.Container.GetInstance<ChatImageBubbleControlViewModel>();

  public ChatImageBubbleControl()
  {
    InitializeComponent();
    RegisterPropertyChangedCallback(MessageProperty, (a, b) =>
    {
      VM.Item = this.Message;
      if (VM.Item != null)
      {
        VM.Item = this.Message;
      }

      IOC.RunAtUI(async () =>
      {
        await VM.LoadAsync();
      });
    });
  }

  public MessageItem Message
  {
    get => (MessageItem)GetValue(MessageProperty);
    set => SetValue(MessageProperty, value);
  }
}
