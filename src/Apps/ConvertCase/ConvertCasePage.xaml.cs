using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;

namespace WhisperUI;

public sealed partial class ConvertCasePage : Page
{
    public ConvertCasePageViewModel VM = new();

	public ConvertCasePage()
	{
		this.InitializeComponent();
		DataContext = VM;
	}
}
