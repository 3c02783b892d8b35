using WhisperUI;

namespace dalnefen.ScorpioPlayer.Core.NewPlayback
{
    public partial class TypedEventArgs<T> : EventArgs
    {
        public T Value { get; set; }
    }
}

namespace dalnefen.ScorpioPlayer.Core.IMDb
{
    /// <summary>Title look-ups on the movie-metadata service (IAppSettings.MovieMetadataUrl).</summary>
    public static partial class IMDbService
    {
        /// <summary>The IMDb ids of the titles found for a name (a title, or a person's titles); empty on failure.</summary>
        public static async Task<string[]> TryScorpioSearchMultipleIdAsync(string name)
        {
            try
            {
                return await IOC.Container.GetInstance<MovieMetadataClient>().GetAsync<string[]>($"search?query={Uri.EscapeDataString(name ?? "")}") ?? [];
            }
            catch (Exception e)
            {
                XamarinExtension.WriteMessage(e.Message);
                return [];
            }
        }
    }
}
