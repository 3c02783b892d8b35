namespace dalnefen.ScorpioPlayer.Core.NewPlayback;

/// <summary>Event data carrying one value.</summary>
public partial class TypedEventArgs<T> : EventArgs
{
    public T Value { get; set; }
}

/// <summary>A control that shows a playback status.</summary>
public partial interface IStatusUpdatable { }

/// <summary>A control that shows a title and tells when it changes.</summary>
public partial interface ITitleUpdatable { }
