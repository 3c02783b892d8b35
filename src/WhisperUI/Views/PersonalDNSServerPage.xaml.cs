using Microsoft.UI.Xaml.Controls;
using System;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Navigation;
using PersonalVpnServer.Models;
using Windows.Storage.Pickers;
using WinRT.Interop;

namespace WhisperUI;

public sealed partial class PersonalDNSServerPage : Page
{
	public PersonalDNSServerPageViewModel VM = IOC.Container.GetInstance<PersonalDNSServerPageViewModel>();

	public PersonalDNSServerPage()
	{
		InitializeComponent();
	}

	private void RemoveZone_Click(object sender, Microsoft.UI.Xaml.RoutedEventArgs e)
	{
		if (sender is FrameworkElement fe && fe.DataContext is DnsZone_Item item)
		{
			VM.RemoveZoneCommand.Execute(item);
		}
	}

	private async void OpenSettingsDialog_Click(object sender, Microsoft.UI.Xaml.RoutedEventArgs e)
	{
		ContentDialog dlg = new ContentDialog()
		{
			Title = "PersonalDNSServer_Settings".Translate(),
			PrimaryButtonText = "PersonalDNSServer_Save".Translate(),
			CloseButtonText = "PersonalDNSServer_Cancel".Translate(),
			DefaultButton = ContentDialogButton.Primary,
			XamlRoot = this.XamlRoot
		};

		StackPanel panel = new StackPanel() { Spacing = 12, MinWidth = 380 };

		TextBox hostBox = new TextBox()
		{
			Header = "PersonalDNSServer_ListenAddress".Translate(),
			Text = VM.ListenAddress,
			PlaceholderText = "0.0.0.0"
		};
		panel.Children.Add(hostBox);

		TextBox portBox = new TextBox()
		{
			Header = "PersonalDNSServer_ListenPort".Translate(),
			Text = VM.ListenPort,
			PlaceholderText = "5353"
		};
		panel.Children.Add(portBox);

		panel.Children.Add(new TextBlock()
		{
			Text = "PersonalDNSServer_PortHint".Translate(),
			FontSize = 12,
			Opacity = 0.7,
			TextWrapping = TextWrapping.Wrap
		});

		dlg.Content = new ScrollViewer()
		{
			Content = panel,
			VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
			HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled,
			MaxHeight = 480
		};

		var result = await dlg.ShowAsync();
		if (result == ContentDialogResult.Primary)
		{
			VM.ListenAddress = string.IsNullOrWhiteSpace(hostBox.Text) ? "0.0.0.0" : hostBox.Text.Trim();
			VM.ListenPort = string.IsNullOrWhiteSpace(portBox.Text) ? "5353" : portBox.Text.Trim();
		}
	}
}
