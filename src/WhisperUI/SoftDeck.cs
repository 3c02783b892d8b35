using System.ComponentModel;
using Newtonsoft.Json.Linq;

namespace WhisperUI;

/// <summary>A SoftDeck plugin's editor control: it is saved under its Id.</summary>
public interface ISoftDeckPluginItem
{
    string Id { get; set; }
}

/// <summary>Fills the editor from a saved button.</summary>
public interface ISoftDeckPluginItemLoader
{
    string Id { get; }

    Task LoadAsync(JObject json, SoftDeckPluginItemHandler handler);
}

/// <summary>Raises PropertyChanged when edited; SaveAsync gives the button's JSON.</summary>
public interface ISoftDeckPluginItemSaver : INotifyPropertyChanged
{
    string Id { get; }

    string Title { get; }

    Task<string> SaveAsync(SoftDeckLocation location, SoftDeckPluginItem plugin);
}

/// <summary>Runs the button's action.</summary>
public interface ISoftDeckPluginItemExecuter
{
    Task ExecuteAsync();

    JObject GetPayload();
}
