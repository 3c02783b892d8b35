using System;
using System.Threading.Tasks;


namespace WhisperUI;

// To learn more about WinUI, the WinUI project structure,
// and more about our project templates, see: http://aka.ms/winui-project-info.
public sealed partial class AIQuickTranslatorPage : global::Microsoft.UI.Xaml.Controls.Page, global::Microsoft.UI.Xaml.Markup.IComponentConnector
{

    public AIQuickTranslatorViewModel VM = IOC.Container.GetInstance<AIQuickTranslatorViewModel>();

    public AIQuickTranslatorPage()
    {
        InitializeComponent();
        // 啟動時寫一份檔案到 LocalCache，即使引擎日誌無法到達也能找到
        string writeErr = "";
        try
        {
            string cacheDir = Windows.Storage.ApplicationData.Current.LocalCacheFolder.Path;
            System.IO.File.WriteAllText(System.IO.Path.Combine(cacheDir, "engine-init.log"), $"[{DateTime.Now}] Page constructor start\r\n");
            SxEngineViewModel.EngineLog("[PAGE] Write to LocalCache OK, path=" + cacheDir);
        }
        catch (Exception ex) { writeErr = ex.ToString(); }
        SxEngineViewModel.EngineLog("[PAGE] AIQuickTranslatorPage constructor start. WriteError=" + (writeErr.Length > 0 ? writeErr : "none"));
        SxEngineViewModel.EngineLog("[PAGE] VM is " + (VM != null ? "OK" : "NULL"));

        // dispatcher: 讓 VM 能透過 DispatcherQueue 回到 UI 執行緒
        VM.SetDispatcherQueue(this.DispatcherQueue);
        SxEngineViewModel.EngineLog("[PAGE] DispatcherQueue set");

        this.Loaded += (s, e) =>
        {
            SxEngineViewModel.EngineLog("[PAGE] Loaded event fired — calling LoadAsync");
            VM.LoadAsync().ContinueWith(t =>
            {
                if (t.IsFaulted)
                    SxEngineViewModel.EngineLog("[PAGE] LoadAsync FAILED: " + t.Exception?.InnerException?.Message);
                else
                    SxEngineViewModel.EngineLog("[PAGE] LoadAsync completed OK");
            }, TaskScheduler.Default);
        };

        this.Unloaded += (s, e) =>
        {
            SxEngineViewModel.EngineLog("[PAGE] Unloaded — calling Shutdown");
            VM.Shutdown();
        };
    }
}
