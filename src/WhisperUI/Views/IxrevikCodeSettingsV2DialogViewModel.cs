using dalnefen.Toolkit14;

namespace WhisperUI;

/// <summary>The "ixrevik code" agent's settings: the provider (OpenAI-compatible, Claude, Codex or a local
/// llama.cpp server) and its options, kept as Key=Value lines in the agent's user profile (user.conf).</summary>
public class IxrevikCodeSettingsV2DialogViewModel : ViewModelBase
{
    int _selectedProviderIndex;

    public IxrevikCodeSettingsV2DialogViewModel()
    {
        IxrevikInterop.sx_config_refresh();
        var c = IxrevikInterop.Config;
        string Get(string key, string fallback = "") => c.TryGetValue(key, out var v) ? v : fallback;
        bool Flag(string key, bool fallback = false) => c.TryGetValue(key, out var v) ? v is "1" or "true" or "True" : fallback;
        _selectedProviderIndex = Math.Max(0, Array.IndexOf(ProviderKeys, Get("provider", "openai")));
        OpenAIApiKey = Get("openai.api_key");
        OpenAIBaseUrl = Get("openai.base_url");
        LaunchLlamaServer = Flag("llama.launch");
        SelectedRuntimeIndex = Math.Max(0, Array.IndexOf(RuntimeOptions, Get("llama.runtime", RuntimeOptions[0])));
        ServerExePath = Get("llama.server_exe");
        ModelFilePath = Get("llama.model");
        VisionEnabled = Flag("llama.vision");
        VisionFilePath = Get("llama.vision_file");
        ContextSize = Get("llama.ctx", "8192");
        GpuLayers = Get("llama.gpu_layers", "99");
        MtpEnabled = Flag("llama.mtp");
        ExtraArgs = Get("llama.extra_args");
        Model = Get("model");
        StartupDirectory = Get("startup_dir");
        ContextClearThreshold = Get("context_clear_threshold", "0.8");
        SafeMode = Flag("safe_mode", true);
        DebugMode = Flag("debug_mode");
        ClaudeProfileInfo = Get("claude.account");
        CodexProfileInfo = Get("codex.account");
    }

    static readonly string[] ProviderKeys = { "openai", "claude", "codex", "local" };

    public string[] ProviderOptions { get; } = { "OpenAI-compatible API", "Claude", "Codex", "Local model (llama.cpp)" };

    public string[] RuntimeOptions { get; } = { "CPU", "CUDA", "Vulkan" };

    public int SelectedProviderIndex
    {
        get => _selectedProviderIndex;
        set
        {
            if (!Set(ref _selectedProviderIndex, value)) return;
            foreach (var name in new[] { nameof(ShowOpenAISettings), nameof(ShowClaudeSettings), nameof(ShowCodexSettings), nameof(ShowLocalLLMSettings) })
                RaisePropertyChanged(name);
        }
    }

    public bool ShowOpenAISettings => SelectedProviderIndex == 0;
    public bool ShowClaudeSettings => SelectedProviderIndex == 1;
    public bool ShowCodexSettings => SelectedProviderIndex == 2;
    public bool ShowLocalLLMSettings => SelectedProviderIndex == 3;

    public string ClaudeProfileInfo { get; }
    public string CodexProfileInfo { get; }
    public Visibility ClaudeConnectedVisibility => ClaudeProfileInfo.IsNotEmptyItems() ? Visibility.Visible : Visibility.Collapsed;
    public Visibility ClaudeDisconnectedVisibility => ClaudeProfileInfo.IsNotEmptyItems() ? Visibility.Collapsed : Visibility.Visible;
    public Visibility CodexConnectedVisibility => CodexProfileInfo.IsNotEmptyItems() ? Visibility.Visible : Visibility.Collapsed;
    public Visibility CodexDisconnectedVisibility => CodexProfileInfo.IsNotEmptyItems() ? Visibility.Collapsed : Visibility.Visible;

    public string OpenAIApiKey { get; set; }
    public string OpenAIBaseUrl { get; set; }
    public bool LaunchLlamaServer { get; set; }
    public int SelectedRuntimeIndex { get; set; }

    string _serverExePath, _modelFilePath, _visionFilePath, _startupDirectory;
    public string ServerExePath { get => _serverExePath; set => Set(ref _serverExePath, value); }
    public string ModelFilePath { get => _modelFilePath; set => Set(ref _modelFilePath, value); }
    public string VisionFilePath { get => _visionFilePath; set => Set(ref _visionFilePath, value); }
    public string StartupDirectory { get => _startupDirectory; set => Set(ref _startupDirectory, value); }

    public bool VisionEnabled { get; set; }
    public string ContextSize { get; set; }
    public string GpuLayers { get; set; }
    public bool MtpEnabled { get; set; }
    public string ExtraArgs { get; set; }
    public string Model { get; set; }
    public string ContextClearThreshold { get; set; }
    public bool SafeMode { get; set; }
    public bool DebugMode { get; set; }

    public string UserFilePath => Path.Combine(IxrevikInterop.DataFolder, "user.conf");
    public string DefaultFilePath => Path.Combine(IxrevikInterop.DataFolder, "default.conf");
    public string ProjectFilePath => Path.Combine(StartupDirectory.IfEmptyUse(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments)), ".ixrevik.conf");
    public bool DefaultFileExists => File.Exists(DefaultFilePath);

    /// <summary>Writes the settings into the user profile: each key's line replaced, or added; comments and other
    /// keys stay.</summary>
    public void SaveProviderToProfile()
    {
        var values = new Dictionary<string, string>
        {
            ["provider"] = ProviderKeys[Math.Clamp(SelectedProviderIndex, 0, ProviderKeys.Length - 1)],
            ["openai.api_key"] = OpenAIApiKey, ["openai.base_url"] = OpenAIBaseUrl,
            ["llama.launch"] = LaunchLlamaServer ? "1" : "0", ["llama.runtime"] = RuntimeOptions[Math.Clamp(SelectedRuntimeIndex, 0, RuntimeOptions.Length - 1)],
            ["llama.server_exe"] = ServerExePath, ["llama.model"] = ModelFilePath, ["llama.vision"] = VisionEnabled ? "1" : "0",
            ["llama.vision_file"] = VisionFilePath, ["llama.ctx"] = ContextSize, ["llama.gpu_layers"] = GpuLayers, ["llama.mtp"] = MtpEnabled ? "1" : "0",
            ["llama.extra_args"] = ExtraArgs, ["model"] = Model, ["startup_dir"] = StartupDirectory,
            ["context_clear_threshold"] = ContextClearThreshold, ["safe_mode"] = SafeMode ? "1" : "0", ["debug_mode"] = DebugMode ? "1" : "0",
        };
        var lines = File.Exists(UserFilePath) ? File.ReadAllLines(UserFilePath).ToList() : new List<string> { "# ixrevik code user profile (Key=Value)" };
        foreach (var (key, value) in values)
        {
            var line = $"{key}={value ?? ""}";
            var at = lines.FindIndex(l => !l.TrimStart().StartsWith('#') && l.Contains('=') && l[..l.IndexOf('=')].Trim().Equals(key, StringComparison.OrdinalIgnoreCase));
            if (at >= 0) lines[at] = line;
            else lines.Add(line);
        }
        Directory.CreateDirectory(IxrevikInterop.DataFolder);
        File.WriteAllLines(UserFilePath, lines);
    }

    public void OpenActiveProfileInEditor()
    {
        if (!File.Exists(UserFilePath)) SaveProviderToProfile();
        _ = GlobalApp.OpenFileAsync(UserFilePath);
    }
}
