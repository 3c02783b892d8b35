namespace WhisperUI;

public class ChatGPTPreset
{
    public dalnefen.Toolkit14.SetttingsGroup.Translatable title { get; set; }
    public dalnefen.Toolkit14.SetttingsGroup.Translatable desciption { get; set; }
    public string prompt { get; set; }
    public string icon { get; set; }
    public string group { get; set; }

}
