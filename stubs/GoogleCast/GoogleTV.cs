// Stand-in for the Google TV / Chromecast casting engine (a device that is not rebuilt here). No device is ever
// found: nothing is casting and IsCastingChanged is never raised. Casting to the user's own devices goes through
// IDeviceTunnel instead (AppGlobalSettings.CastToDevice).
namespace dalnefen.ScorpioPlayer.Core.Cast;

/// <summary>The Google TV the app casts to.</summary>
public partial class GoogleTV
{
    public bool IsCasting => false;
}

/// <summary>Finds cast devices and tells when casting starts or stops.</summary>
public partial class CastManager
{
    public event EventHandler IsCastingChanged { add { } remove { } }
}
