using System.Web;
using dalnefen.Toolkit14;
using OtpNet;
using Windows.UI;

namespace WhisperUI;

/// <summary>A TOTP account (RFC 6238): its current code, the seconds left, copy, edit and delete.</summary>
public class OTPAccountItem : ViewModelBase
{
    string _formattedCode, _copiedText, _countdownText;
    double _ringProgress;

    public string Issuer { get; set; }
    public string AccountName { get; set; }
    public string Secret { get; set; }
    /// <summary>
    /// These defaults (6 digits, 30 s, SHA1) are also what FromUri uses when the URI leaves a value
    /// out.
    /// </summary>
    public int Digits { get; set; } = 6;
    public int Period { get; set; } = 30;
    public string Algorithm { get; set; } = "SHA1";

    [Newtonsoft.Json.JsonIgnore] public SimpleCommand CopyCommand { get; set; }
    [Newtonsoft.Json.JsonIgnore] public SimpleCommand DeleteCommand { get; set; }
    [Newtonsoft.Json.JsonIgnore] public SimpleCommand EditCommand { get; set; }

    /// <summary>
    /// Upper-cased first character of the issuer, or of the account name as IfEmptyUse picks it;
    /// '?' when the chosen text is null or blank.
    /// </summary>
    [Newtonsoft.Json.JsonIgnore] public string Initial => (Issuer.IfEmptyUse(AccountName) ?? "?").Trim().FirstOrDefault('?').ToString().ToUpperInvariant();

    /// <summary>A colour picked by the name, the same on every start.</summary>
    [Newtonsoft.Json.JsonIgnore]
    public Brush InitialColor
    {
        get
        {
            // The hash folds the character codes, so unlike string.GetHashCode it is the same on
            // every run. It can wrap to a negative int, and the uint cast keeps the remainder a
            // valid index from 0 to 5.
            var hue = (uint)string.Concat(Issuer, AccountName).Aggregate(17, (h, c) => h * 31 + c) % 6;
            byte[][] colors = { new byte[] { 0xE7, 0x4C, 0x3C }, new byte[] { 0x34, 0x98, 0xDB }, new byte[] { 0x2E, 0xCC, 0x71 }, new byte[] { 0x9B, 0x59, 0xB6 }, new byte[] { 0xF3, 0x9C, 0x12 }, new byte[] { 0x1A, 0xBC, 0x9C } };
            return new SolidColorBrush(Color.FromArgb(255, colors[hue][0], colors[hue][1], colors[hue][2]));
        }
    }

    [Newtonsoft.Json.JsonIgnore] public string FormattedCode { get => _formattedCode; set => Set(ref _formattedCode, value); }
    [Newtonsoft.Json.JsonIgnore] public string CopiedText { get => _copiedText; set => Set(ref _copiedText, value); }
    [Newtonsoft.Json.JsonIgnore] public string CountdownText { get => _countdownText; set => Set(ref _countdownText, value); }
    [Newtonsoft.Json.JsonIgnore] public double RingProgress { get => _ringProgress; set => Set(ref _ringProgress, value); }

    /// <summary>The code now, digits only.</summary>
    [Newtonsoft.Json.JsonIgnore] public string Code => FormattedCode?.Replace(" ", "");

    public void GenerateCode() => Update(DateTime.UtcNow);

    /// <summary>The code and countdown at the given UTC time; a secret that is not Base32 shows as an error.</summary>
    public void Update(DateTime utc)
    {
        // Issuer and AccountName raise no change notice of their own, so each update re-announces
        // Initial in case they were edited.
        RaisePropertyChanged(nameof(Initial));
        try
        {
            var totp = new Totp(Base32Encoding.ToBytes(Secret), Period, HashMode(Algorithm), Digits);
            var code = totp.ComputeTotp(utc);
            // Codes longer than four digits are split into two halves: "123456" becomes "123 456"
            // and "12345" becomes "12 345". Code removes the space again.
            FormattedCode = code.Length > 4 ? $"{code[..(code.Length / 2)]} {code[(code.Length / 2)..]}" : code;
            var left = totp.RemainingSeconds(utc);
            CountdownText = $"{left}s";
            // Percent of the period still left: 12 of 30 seconds gives 40.
            RingProgress = left * 100.0 / Period;
        }
        catch (Exception e) when (e is ArgumentException or FormatException or DivideByZeroException)
        {
            // On any of the caught exceptions this text replaces the code, and the countdown and
            // ring are cleared.
            FormattedCode = "Invalid secret";
            CountdownText = string.Empty;
            RingProgress = 0;
        }
    }

    /// <summary>
    /// Case-insensitive; null or any other name falls back to SHA1.
    /// </summary>
    public static OtpHashMode HashMode(string algorithm) => algorithm?.ToUpperInvariant() switch
    {
        "SHA256" => OtpHashMode.Sha256,
        "SHA512" => OtpHashMode.Sha512,
        _ => OtpHashMode.Sha1,
    };

    /// <summary>The account as an otpauth:// URI (the format authenticator apps import and export).</summary>
    public string ToUri()
    {
        // The whole label, colon included, is percent-escaped, so issuer "Mail" and account "me"
        // give "Mail%3Ame". Without an issuer the label is the account name alone.
        var label = Uri.EscapeDataString(Issuer.IsNotEmptyItems() ? $"{Issuer}:{AccountName}" : AccountName ?? "");
        return $"otpauth://totp/{label}?secret={Secret}&issuer={Uri.EscapeDataString(Issuer ?? "")}&algorithm={Algorithm}&digits={Digits}&period={Period}";
    }

    /// <summary>An account from an otpauth://totp/ URI, or null when the text is not one.</summary>
    public static OTPAccountItem FromUri(string text)
    {
        if (!Uri.TryCreate(text?.Trim(), UriKind.Absolute, out var uri) || uri.Scheme != "otpauth" || uri.Host != "totp") return null;
        var query = HttpUtility.ParseQueryString(uri.Query);
        // The path still holds the escaped label, so "Mail%3Ame" becomes "Mail:me" here.
        var label = Uri.UnescapeDataString(uri.AbsolutePath.TrimStart('/'));
        var colon = label.IndexOf(':');
        if (query["secret"].IsEmptyItems()) return null;
        // The issuer parameter wins over the label prefix. A label ":me" gives no issuer and the
        // account "me", and digits or period that are missing or not integers fall back to 6 and
        // 30.
        return new OTPAccountItem
        {
            Issuer = query["issuer"].IfEmptyUse(colon > 0 ? label[..colon] : ""),
            AccountName = colon >= 0 ? label[(colon + 1)..].Trim() : label,
            Secret = query["secret"],
            Algorithm = query["algorithm"].IfEmptyUse("SHA1").ToUpperInvariant(),
            Digits = int.TryParse(query["digits"], out var digits) ? digits : 6,
            Period = int.TryParse(query["period"], out var period) ? period : 30,
        };
    }
}
