/*
 * Shows the exporter's connection fields from the shared view model; Connect writes every field
 * back, awaits ConnectAsync, then shows the view model's status text.
 */
namespace WhisperUI;

/// <summary>Edits the exporter's connection and connects; the dialog stays open on failure with the reason.</summary>
public sealed partial class SQLExporterConnectionSettingsDialog : ContentDialog
{
    readonly SQLDatabaseExporterPageViewModel VM = IOC.Container.GetInstance<SQLDatabaseExporterPageViewModel>();

    public SQLExporterConnectionSettingsDialog()
    {
        InitializeComponent();
        EngineBox.ItemsSource = SQLDatabaseExporterPageViewModel.Engines;
        EngineBox.SelectedIndex = VM.EngineIndex;
        // A null field of the view model shows as an empty box.
        HostBox.Text = VM.Host ?? "";
        PortBox.Text = VM.Port ?? "";
        DatabaseBox.Text = VM.Database ?? "";
        UserBox.Text = VM.Username ?? "";
        PasswordBox.Password = VM.Password ?? "";
    }

    private async void OnConnectClick(ContentDialog sender, ContentDialogButtonClickEventArgs args)
    {
        // The deferral holds the click open while ConnectAsync runs, so args.Cancel is read only
        // after it is set.
        var deferral = args.GetDeferral();
        (VM.EngineIndex, VM.Host, VM.Port, VM.Database, VM.Username, VM.Password) =
            (EngineBox.SelectedIndex, HostBox.Text, PortBox.Text, DatabaseBox.Text, UserBox.Text, PasswordBox.Password);
        // Cancel set to true keeps the dialog open with the user's entries for correction.
        args.Cancel = !await VM.ConnectAsync();
        StatusText.Text = VM.ConnectionStatus;
        deferral.Complete();
    }
}
