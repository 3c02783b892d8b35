using Microsoft.UI.Xaml;

namespace WhisperUI;

public sealed partial class HTTPPage : Microsoft.UI.Xaml.Controls.Page
{
	public HTTPControlViewModel VM = IOC.Container.GetInstance<HTTPControlViewModel>()!;
	public HTTPPage()
	{
		DataContext = VM;
		InitializeComponent();
		VM.GetXamlRootCallback = () =>
		{
			return XamlRoot;
		};

		HomePage_Share.Text = "Code_HomePage_Share".Translate();
		HomePage_Start.Text = "Code_HomePage_Start".Translate();
		HomePage_Advance.Text = "Code_HomePage_Advance".Translate();
		HomePage_ListenAt.Content = "Code_HomePage_ListenAt".Translate();
		HomePage_Port.Content = "Code_HomePage_Port".Translate();
		HomePage_STOP.Text = "Code_HomePage_STOP".Translate();
		Loaded += HTTPPage_Loaded;
	}
	private async void HTTPPage_Loaded(object sender, RoutedEventArgs e)
	{
		await VM.LoadAsync();
	}
}
