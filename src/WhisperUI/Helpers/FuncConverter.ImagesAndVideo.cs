namespace WhisperUI.Helpers;

public partial class FuncConverter
{
    static readonly int ImagesAndVideoConverters =
        Add("ProgressValueVisibilityConverter", (v, a) => Show(v is double p && p > 0 && p < 100, a));
}
