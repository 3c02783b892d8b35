using Windows.Security.Credentials;

namespace PasswordHello.Services;

/// <summary>Windows Hello: the user proves presence with a PIN, face or fingerprint before the app opens.</summary>
public static partial class MicrosoftPassportHelper
{
    /// <summary>The account the Hello key is made for.</summary>
    public static string AccountId => Environment.UserName;

    /// <summary>Whether Windows Hello is set up on this machine; false where it cannot be asked.</summary>
    public static async Task<bool> MicrosoftPassportAvailableCheckAsync()
    {
        try
        {
            return await KeyCredentialManager.IsSupportedAsync();
        }
        catch (Exception e)
        {
            WhisperUI.XamarinExtension.WriteMessage(e.Message);
            return false;
        }
    }

    /// <summary>Asks Windows Hello to verify the user (creating the account's key); true only when Hello succeeds.</summary>
    public static async Task<bool> CreatePassportKeyAsync()
    {
        try
        {
            var result = await KeyCredentialManager.RequestCreateAsync(AccountId, KeyCredentialCreationOption.ReplaceExisting);
            return result.Status == KeyCredentialStatus.Success;
        }
        catch (Exception e)
        {
            WhisperUI.XamarinExtension.WriteMessage(e.Message);
            return false;
        }
    }
}
