namespace WhisperUI;

/// <summary>Asks for a TOTP account; a pasted otpauth:// link fills every field.</summary>
public sealed partial class AddOTPAccountDialog : ContentDialog
{
    public AddOTPAccountDialog()
    {
        InitializeComponent();
        SecretBox.TextChanged += (s, e) =>
        {
            if (OTPAccountItem.FromUri(SecretBox.Text) is { } item)
                SetEditMode(item.Issuer, item.AccountName, item.Secret, item.Digits, item.Period, item.Algorithm);
        };
    }

    public string Issuer => IssuerBox.Text;
    public string AccountName => AccountBox.Text;
    public string Secret => SecretBox.Text;
    public int Digits => int.Parse((string)DigitsBox.SelectedItem ?? "6");
    public int Period => double.IsNaN(PeriodBox.Value) ? 30 : (int)PeriodBox.Value;
    public string Algorithm => (string)AlgorithmBox.SelectedItem ?? "SHA1";

    public void SetEditMode(string issuer, string accountName, string secret, int digits, int period, string algorithm)
    {
        IssuerBox.Text = issuer ?? "";
        AccountBox.Text = accountName ?? "";
        SecretBox.Text = secret ?? "";
        DigitsBox.SelectedItem = digits.ToString();
        PeriodBox.Value = period;
        AlgorithmBox.SelectedItem = algorithm;
    }
}
