/*
 * Declares the flags that select a tool flavour and ties each flag to its root page with
 * AddRootPage. All the calls sit in one static field initializer, and the sum of their results
 * only serves to run them there; the total is not read in this file. The SoftDeck grid settings
 * read and write through a SettingsStore that the container resolves on each access, with a
 * default for each value.
 */
namespace WhisperUI;

public static partial class AppGlobalSettings
{
    public static bool IsUTCNowApp { get; set; }
    public static bool IsFastDiskAnalyzerApp { get; set; }
    public static bool IsFastDiskBenchmarkApp { get; set; }
    public static bool IsHelloWorldApp { get; set; }
    public static bool IsDesktopOTPAuthenticatorApp { get; set; }
    public static bool IsSQLDatabaseExporterApp { get; set; }
    public static bool IsPersonalWebServerApp { get; set; }
    public static bool IsPersonalDNSServerApp { get; set; }
    public static bool IsEmailExporterApp { get; set; }
    public static bool IsPDFToolsApp { get; set; }
    /// <summary>The LAN share flavours: a folder shared over HTTP (TCPIPPage; HTTPPage adds more folders).</summary>
    public static bool IsLocalLanShareApp { get; set; }
    public static bool IsHTTPShareApp { get; set; }

    /// <summary>
    /// Each flag is passed as a lambda, so its current value is read whenever AddRootPage's stored
    /// check runs rather than being captured at initialization.
    /// </summary>
    static readonly int ToolsRootPages =
        AddRootPage(() => IsSoftDeckApp, typeof(SoftDeckPage)) +
        AddRootPage(() => IsConvertCaseApp, typeof(ConvertCasePage)) +
        AddRootPage(() => IsUTCNowApp, typeof(UTCNowPage)) +
        AddRootPage(() => IsFastDiskAnalyzerApp, typeof(FastDiskAnalyzerPage)) +
        AddRootPage(() => IsFastDiskBenchmarkApp, typeof(FastDiskBenchmarkPage)) +
        AddRootPage(() => IsHelloWorldApp, typeof(HelloWorldPage)) +
        AddRootPage(() => IsDesktopOTPAuthenticatorApp, typeof(DesktopOTPAuthenticatorPage)) +
        AddRootPage(() => IsSQLDatabaseExporterApp, typeof(SQLDatabaseExporterPage)) +
        AddRootPage(() => IsPersonalWebServerApp, typeof(PersonalWebServerPage)) +
        AddRootPage(() => IsPersonalDNSServerApp, typeof(PersonalDNSServerPage)) +
        AddRootPage(() => IsEmailExporterApp, typeof(EmailExporterPage)) +
        AddRootPage(() => IsPDFToolsApp, typeof(PDFHomePage)) +
        AddRootPage(() => IsJustNotepadApp, typeof(NotepadPage)) +
        AddRootPage(() => IsLocalLanShareApp, typeof(TCPIPPage)) +
        AddRootPage(() => IsHTTPShareApp, typeof(HTTPPage));

    /// <summary>
    /// Resolved on every access rather than cached, so the container must already hold a
    /// SettingsStore when any grid setting is read.
    /// </summary>
    static SettingsStore ToolsStore => IOC.Container.GetInstance<SettingsStore>();

    /// <summary>SoftDeck's grid: columns, rows and the size of a button, kept in the settings.</summary>
    public static int ColumnsCount { get => ToolsStore.Get("SoftDeckColumnsCount", 5); set => ToolsStore.Set("SoftDeckColumnsCount", value); }

    /// <summary>
    /// Defaults to 3 rows under the key "SoftDeckRowsCount".
    /// </summary>
    public static int RowsCount { get => ToolsStore.Get("SoftDeckRowsCount", 3); set => ToolsStore.Set("SoftDeckRowsCount", value); }

    /// <summary>
    /// Defaults to 100 under the key "SoftDeckButtonSize".
    /// </summary>
    public static int ButtonSize { get => ToolsStore.Get("SoftDeckButtonSize", 100); set => ToolsStore.Set("SoftDeckButtonSize", value); }
}
