using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace WhisperUI
{
    public sealed partial class SQLDatabaseExporterPage : Page
    {
        public SQLDatabaseExporterPageViewModel VM = IOC.Container.GetInstance<SQLDatabaseExporterPageViewModel>();

        public SQLDatabaseExporterPage()
        {
            this.InitializeComponent();

            this.DataContext = VM;
        }

        private async void OpenSettingsDialog_Click(object sender, RoutedEventArgs e)
        {
            SQLExporterConnectionSettingsDialog Dialog = new SQLExporterConnectionSettingsDialog();
            Dialog.XamlRoot = this.XamlRoot;

            await Dialog.ShowAsync();
        }
    }
}
