/*
 * Turns ffprobe's JSON report of one media file into display sections and a list of selectable
 * tracks. The constructor parses the JSON once, adds a section for the "format" object first and
 * then one per stream in report order. Only the audio and subtitle streams are wrapped as
 * MediaInfoInternalTrack. Each section copies the scalar fields, tags and set disposition flags of
 * its object into string pairs, while Title and GetDuration read the format object on each call.
 */
using Newtonsoft.Json.Linq;

namespace WhisperUI;

/// <summary>A media file as ffprobe reports it (-show_format -show_streams, JSON).</summary>
public class MediaInfoFile
{
    public MediaInfoFile(string path, string json)
    {
        Path = path;
        Info = json;
        Json = JObject.Parse(json);
        // A report without a "streams" array gives an empty list, and entries that are not JSON
        // objects are dropped.
        var streams = (Json["streams"] as JArray ?? new JArray()).OfType<JObject>().ToList();
        Sections = new List<MediaInfoFileItemSection>();
        if (Json["format"] is JObject format)
            Sections.Add(new MediaInfoFileItemSection("Format", format));
        foreach (var stream in streams)
            Sections.Add(new MediaInfoFileItemSection($"#{stream.Value<int>("index")} {stream.Value<string>("codec_type")}", stream));
        // Tracks keep report order, so Tracks[0] is the first audio or subtitle stream, which need
        // not be stream #0.
        Tracks = streams.Where(s => s.Value<string>("codec_type") is "audio" or "subtitle").Select(s => new MediaInfoInternalTrack(s)).ToList();
    }

    public string Path { get; }

    /// <summary>ffprobe's JSON as it came.</summary>
    public string Info { get; }

    public JObject Json { get; }

    public List<MediaInfoFileItemSection> Sections { get; }

    /// <summary>The audio and subtitle streams.</summary>
    public List<MediaInfoInternalTrack> Tracks { get; }

    public string Title => Json["format"]?["tags"]?.Value<string>("title");

    /// <summary>
    /// ffprobe writes the duration as a string of seconds such as "125.400000", which becomes 2 min
    /// 5.4 s. The invariant culture reads the point as the decimal separator on every locale, and a
    /// missing or unparsable value gives zero.
    /// </summary>
    public TimeSpan GetDuration() =>
        double.TryParse(Json["format"]?.Value<string>("duration"), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var s)
            ? TimeSpan.FromSeconds(s) : TimeSpan.Zero;
}

/// <summary>The format or one stream: its plain values, its tags and the disposition flags that are set.</summary>
public class MediaInfoFileItemSection
{
    public MediaInfoFileItemSection(string name, JObject values)
    {
        Name = name;
        // Only scalar values become properties; nested objects such as tags and disposition are
        // left to the two lists below.
        Properties = values.Properties().Where(p => p.Value is JValue).Select(p => new KeyValuePair<string, string>(p.Name, p.Value.ToString())).ToList();
        Tags = Pairs(values["tags"] as JObject, _ => true);
        // A flag is kept unless its value prints as "0", so "default": 1 shows as ("default",
        // "1").
        Disposition = Pairs(values["disposition"] as JObject, v => v.ToString() != "0");
    }

    /// <summary>
    /// A missing or non-object section gives an empty list rather than null.
    /// </summary>
    static List<KeyValuePair<string, string>> Pairs(JObject o, Func<JToken, bool> keep) =>
        o == null ? new() : o.Properties().Where(p => keep(p.Value)).Select(p => new KeyValuePair<string, string>(p.Name, p.Value.ToString())).ToList();

    public string Name { get; }
    public List<KeyValuePair<string, string>> Properties { get; }
    public List<KeyValuePair<string, string>> Tags { get; }
    public List<KeyValuePair<string, string>> Disposition { get; }
}

/// <summary>An audio or subtitle stream inside a media file.</summary>
public class MediaInfoInternalTrack
{
    public MediaInfoInternalTrack(JObject stream)
    {
        Index = stream.Value<int>("index");
        var type = stream.Value<string>("codec_type");
        IsAudioTrack = type == "audio";
        IsSubtitleTrack = type == "subtitle";
        var language = stream["tags"]?.Value<string>("language");
        // Joins the index, codec name, language and title with spaces, keeping only the parts
        // IsNotEmptyItems accepts, e.g. "#2 subrip eng Forced".
        Name = string.Join(" ", new[] { $"#{Index}", stream.Value<string>("codec_name"), language, stream["tags"]?.Value<string>("title") }.Where(s => s.IsNotEmptyItems()));
    }

    public int Index { get; }
    public string Name { get; }
    public bool IsAudioTrack { get; }
    public bool IsSubtitleTrack { get; }
}

/// <summary>A playable stream of a source (its Source is what the player opens).</summary>
public class MediaInfoStreamTrack
{
    public string Name { get; set; }
    public string Source { get; set; }
}

/// <summary>A caption track at a URL.</summary>
public class MediaInfoCaptionTrack
{
    public string Url { get; set; }
}
