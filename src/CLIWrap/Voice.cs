namespace CLIWrap.Common.WhisperNet.Whisper.net;

/// <summary>A voice sample to take from a media file: the cut [start, end] of path, made with the ffmpeg at ffmpeg.</summary>
public class Voice
{
    public readonly string path;
    public readonly string ffmpeg;
    public readonly string start;
    public readonly string end;
    public readonly bool overwrite;

    public Voice(string path, string ffmpeg, string start, string end, bool overwrite)
    {
        this.path = path;
        this.ffmpeg = ffmpeg;
        this.start = start;
        this.end = end;
        this.overwrite = overwrite;
    }
}
