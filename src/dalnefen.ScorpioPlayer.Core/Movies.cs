using WhisperUI;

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

        /// <summary>The names of the first titles found for a text (title or actor), for a search box; empty on failure.</summary>
        public static async Task<string[]> TryGetSuggestAsync(string text)
        {
            var store = IOC.Container.GetInstance<dalnefen.Toolkit14.IIMDbIItemStore<dalnefen.Toolkit14.IMovieBasic>>();
            var titles = await Task.WhenAll((await TryScorpioSearchMultipleIdAsync(text)).Take(8).Select(store.RequestItemAsync));
            return titles.Where(t => t?.Title != null).Select(t => t.Title).Distinct().ToArray();
        }

        /// <summary>The IMDb ids of the titles of a type (OMDb's "Type": series, or the service's originals); empty on failure.</summary>
        public static async Task<string[]> TryScorpioSearchByTypeAsync(string type)
        {
            try
            {
                return await IOC.Container.GetInstance<MovieMetadataClient>().GetAsync<string[]>($"search?query=&type={Uri.EscapeDataString(type)}") ?? [];
            }
            catch (Exception e)
            {
                XamarinExtension.WriteMessage(e.Message);
                return [];
            }
        }
    }
}

namespace dalnefen.ScorpioPlayer.Core.Email
{
    /// <summary>Error reports by e-mail: to the setting "ErrorReportMailTo" through the SMTP server of
    /// "ErrorReportSmtpHost"; without them the report goes to the log only.</summary>
    public static partial class MailingService
    {
        public static async Task SendMailTextAsync(string text)
        {
            XamarinExtension.WriteMessage(text);
            var host = dalnefen.Toolkit.UrlService.Get("ErrorReportSmtpHost", "");
            var to = dalnefen.Toolkit.UrlService.Get("ErrorReportMailTo", "");
            if (host == "" || to == "") return;
            using var smtp = new System.Net.Mail.SmtpClient(host);
            await smtp.SendMailAsync(new System.Net.Mail.MailMessage(to, to, "Error report", text));
        }
    }
}
