using dalnefen.Toolkit14;
using System;
using System.CodeDom.Compiler;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Numerics;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.Graphics;
using Windows.Storage;
using Windows.UI;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Automation;
using Microsoft.UI.Xaml.Automation.Peers;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Documents;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Animation;
using Microsoft.UI.Xaml.Navigation;
using WhisperUI;


namespace WhisperUI;
public sealed partial class ChatImageBubble2Control : UserControl
{
    public ChatImageBubble2ControlViewModel VM = IOC.Container.GetInstance<ChatImageBubble2ControlViewModel>();

    public ChatImageBubble2Control()
    {
        this.InitializeComponent();
    }

    public static readonly DependencyProperty MessageProperty =
        DependencyProperty.Register(nameof(Message), typeof(MessageItem), typeof(ChatImageBubble2Control), new PropertyMetadata(null));

    public MessageItem Message
    {
        get => (MessageItem)GetValue(MessageProperty);
        set
        {
            SetValue(MessageProperty, value);
            VM.Item = this.Message;

            if (VM.Item != null)
            {
                VM.Item = this.Message;
            }

            if (VM.Item != null)
            {
                IOC.RunAtUI(async () =>
                {
                    await VM.LoadAsync();
                });
            }
        }
    }
}
