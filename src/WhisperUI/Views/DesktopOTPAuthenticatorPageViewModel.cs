using System.Collections.ObjectModel;
using dalnefen.Toolkit14;

namespace WhisperUI;

/// <summary>The authenticator: accounts kept in a file, their codes refreshed each second, search, add, edit,
/// delete, and import/export as otpauth:// URIs (one a line).</summary>
[Singleton]
public class DesktopOTPAuthenticatorPageViewModel : ViewModelBase
{
    readonly List<OTPAccountItem> _all = new();
    readonly Timer _timer;
    string _searchText, _statusText, _accountsFile;

    public DesktopOTPAuthenticatorPageViewModel()
    {
        UseLocalDispather = true;
        AccountsFile = Path.Combine(SettingsStore.DataFolder, "otp-accounts.json");
        AddAccountCommand = new SimpleCommand(_ => ShowAddDialogRequested?.Invoke());
        ImportCommand = new SimpleCommand(async _ =>
        {
            if (await GlobalApp.PickFilePathAsync(".txt", "*") is { } path) Import(await File.ReadAllTextAsync(path));
        });
        ExportCommand = new SimpleCommand(async _ =>
        {
            var path = await GlobalApp.PickSavePathAsync("otp-accounts", "otpauth URIs", ".txt");
            if (path == null) return;
            await File.WriteAllTextAsync(path, Export());
            StatusText = $"Exported {_all.Count} accounts";
        });
        _timer = new Timer(_ => IOC.RunAtUI(() => Refresh(DateTime.UtcNow)), null, TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(1));
    }

    public Action ShowAddDialogRequested { get; set; }

    public Action<OTPAccountItem> ShowEditDialogRequested { get; set; }

    public SimpleCommand AddAccountCommand { get; }
    public SimpleCommand ImportCommand { get; }
    public SimpleCommand ExportCommand { get; }

    /// <summary>The accounts shown (the search applied); the list keeps its instance.</summary>
    public ObservableCollection<OTPAccountItem> Accounts { get; } = new();

    public bool HasAccounts => Accounts.Count > 0;

    public string StatusText { get => _statusText; set => Set(ref _statusText, value); }

    public string SearchText
    {
        get => _searchText;
        set
        {
            if (Set(ref _searchText, value)) Filter();
        }
    }

    /// <summary>Where the accounts are kept; setting it loads them.</summary>
    public string AccountsFile
    {
        get => _accountsFile;
        set
        {
            _accountsFile = value;
            _all.Clear();
            if (File.Exists(value))
                foreach (var item in File.ReadAllText(value).FromJSONObject<List<OTPAccountItem>>() ?? new()) Join(item);
            Filter();
        }
    }

    void Join(OTPAccountItem item)
    {
        item.CopyCommand = new SimpleCommand(async _ =>
        {
            item.GenerateCode();
            Models.TimeFormatItem.CopyText(item.Code);
            item.CopiedText = "Copied";
            await Task.Delay(TimeSpan.FromSeconds(2));
            item.CopiedText = string.Empty;
        });
        item.DeleteCommand = new SimpleCommand(_ =>
        {
            _all.Remove(item);
            Save();
            Filter();
            StatusText = $"Deleted {item.Issuer} {item.AccountName}".Trim();
        });
        item.EditCommand = new SimpleCommand(_ => ShowEditDialogRequested?.Invoke(item));
        item.GenerateCode();
        _all.Add(item);
    }

    void Filter()
    {
        Accounts.Clear();
        foreach (var item in _all.Where(a => SearchText.IsEmptyItems()
                     || $"{a.Issuer} {a.AccountName}".Contains(SearchText, StringComparison.OrdinalIgnoreCase)))
            Accounts.Add(item);
        RaisePropertyChanged(nameof(HasAccounts));
    }

    void Save()
    {
        Directory.CreateDirectory(Path.GetDirectoryName(AccountsFile)!);
        File.WriteAllText(AccountsFile, _all.ToJSONString(true, false));
    }

    public void Refresh(DateTime utc)
    {
        foreach (var item in _all) item.Update(utc);
    }

    public void AddAccount(string issuer, string accountName, string secret, int digits, int period, string algorithm)
    {
        var item = new OTPAccountItem
        {
            Issuer = issuer?.Trim(),
            AccountName = accountName?.Trim(),
            Secret = secret?.Replace(" ", "").ToUpperInvariant(),
            Digits = digits,
            Period = period,
            Algorithm = algorithm,
        };
        Join(item);
        Save();
        Filter();
        StatusText = item.FormattedCode == "Invalid secret" ? "The secret is not valid Base32" : $"Added {item.Issuer} {item.AccountName}".Trim();
    }

    public void SaveAfterEdit()
    {
        Save();
        Filter();
        StatusText = "Saved";
    }

    /// <summary>Adds each otpauth:// URI of the text (one a line) not already there; returns how many.</summary>
    public int Import(string text)
    {
        var added = 0;
        foreach (var item in text.Split('\n').Select(OTPAccountItem.FromUri).Where(i => i != null))
        {
            if (_all.Any(a => a.Secret == item.Secret && a.AccountName == item.AccountName)) continue;
            Join(item);
            added++;
        }
        Save();
        Filter();
        StatusText = $"Imported {added} accounts";
        return added;
    }

    public string Export() => string.Join(Environment.NewLine, _all.Select(a => a.ToUri()));
}
