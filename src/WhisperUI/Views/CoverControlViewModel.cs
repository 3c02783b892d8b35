using dalnefen.Toolkit14;

namespace WhisperUI;

/// <summary>The cover tile's view model: the tile keeps its own state, this is its IOC-made companion.</summary>
public class CoverControlViewModel : ViewModelBase { }
