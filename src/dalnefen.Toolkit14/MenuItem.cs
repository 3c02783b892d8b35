namespace dalnefen.Toolkit14;

/// <summary>An entry of a shell's menu: the page it opens, with its parameter.</summary>
public partial class MenuItem : ViewModelBase
{
    bool _selected;

    public string ID { get; set; }

    public string Key { get; set; }

    public string Title { get; set; }

    public Type PageType { get; set; }

    public object Parameter { get; set; }

    public bool Selected
    {
        get => _selected;
        set => Set(ref _selected, value);
    }

    /// <summary>Raises PropertyChanged for every property.</summary>
    public void Update() => RaisePropertyChanged(string.Empty);
}
