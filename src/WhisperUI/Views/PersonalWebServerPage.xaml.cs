using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using System;
using System.IO;
using System.IO.Compression;
using Windows.ApplicationModel.DataTransfer;
using Windows.Storage.Pickers;

namespace WhisperUI;

public sealed partial class PersonalWebServerPage : Page
{
	public PersonalWebServerPageViewModel VM = IOC.Container.GetInstance<PersonalWebServerPageViewModel>();

	public PersonalWebServerPage()
	{
		InitializeComponent();
	}

	private async void PickFolder_Click(object sender, RoutedEventArgs e)
	{
		try
		{
			var picker = new FolderPicker
			{
				SuggestedStartLocation = PickerLocationId.DocumentsLibrary,
				FileTypeFilter = { "*" }
			};
			GlobalApp.Initialize(picker);
			var folder = await picker.PickSingleFolderAsync();
			if (folder != null) VM.RootFolder = folder.Path;
		}
		catch (Exception ex)
		{
			VM.StatusMessage = ex.Message;
		}
	}

	private async void OpenSettingsDialog_Click(object sender, RoutedEventArgs e)
	{
		var dialog = new ContentDialog
		{
			Title = Extension.Translate("PersonalWebServer_Settings"),
			PrimaryButtonText = Extension.Translate("PersonalWebServer_Save"),
			CloseButtonText = Extension.Translate("PersonalWebServer_Cancel"),
			DefaultButton = ContentDialogButton.Primary,
			XamlRoot = this.XamlRoot
		};

		var panel = new StackPanel { Spacing = 12, MinWidth = 380 };

		var portBox = new TextBox
		{
			Header = Extension.Translate("PersonalWebServer_ListenPort"),
			Text = VM.ListenPort,
			PlaceholderText = "8080"
		};
		panel.Children.Add(portBox);

		var hint = new TextBlock
		{
			Text = Extension.Translate("PersonalWebServer_PortHint"),
			FontSize = 12,
			Opacity = 0.7,
			TextWrapping = TextWrapping.Wrap
		};
		panel.Children.Add(hint);

		dialog.Content = new ScrollViewer
		{
			Content = panel,
			VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
			HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled,
			MaxHeight = 480
		};

		var result = await dialog.ShowAsync();
		if (result == ContentDialogResult.Primary)
		{
			VM.ListenPort = string.IsNullOrWhiteSpace(portBox.Text) ? "8080" : portBox.Text.Trim();
		}
	}
}
