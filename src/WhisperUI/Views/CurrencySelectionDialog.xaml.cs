using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using WhisperUI.Models;

// To learn more about WinUI, the WinUI project structure,
// and more about our project templates, see: http://aka.ms/winui-project-info.

namespace WhisperUI;

public sealed partial class CurrencySelectionDialog : ContentDialog
{
    public CurrencySelectionDialogViewModel VM { get; }

    public CurrencySelectionDialog()
    {
        InitializeComponent();
        
        VM = new CurrencySelectionDialogViewModel();
        
        // Attach to your existing main window for XamlRoot context
        if (GlobalApp.Window is Window window)
        {
            XamlRoot = window.Content.XamlRoot;
        }
        
        // Attach event handler to initialize when loaded (ensures XamlRoot is available)
        this.Loaded += (s, e) =>
        {
            VM.Initialize();
            UpdateCheckBoxes();
        };
    }
    
    private void CurrencyCheckBox_Click(object sender, RoutedEventArgs e)
    {
        if (sender is CheckBox checkBox && checkBox.Tag is CurrencyRowItem currencyItem)
        {
            VM.ToggleCurrency(currencyItem);
        }
    }
    
    private void UpdateCheckBoxes()
    {
        // The CheckBox states are handled by the binding system
    }
}
