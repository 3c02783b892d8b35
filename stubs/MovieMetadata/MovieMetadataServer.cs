// Stand-in for the movie-metadata service (OMDb/TMDb shaped title and person look-ups), which cannot be had
// here. A small HTTP server on this machine that answers from the data it is given (a JSON object with
// "titles", "people" and "spotlights"): GET title/{imdbId}, GET person/{IMDb or TMDb id}, GET search?query=text
// (the ids of the titles whose title or actors hold the text; an empty text gives all; &type=X keeps the titles of
// "Type" X), GET home (the spotlights, a playlist per genre of the titles' "Genre" lists, and the titles' collections). The app reaches it through the setting
// IAppSettings.MovieMetadataUrl.
using System.Net;
using System.Text;
using Newtonsoft.Json.Linq;

namespace MovieMetadataStandIn;

public sealed class MovieMetadataServer : WhisperUI.Stubs.LocalHttpServer
{
    readonly JArray _titles, _people, _spotlights;

    public MovieMetadataServer(string dataJson) : this(dataJson, FreeUrl()) { }

    MovieMetadataServer(string dataJson, string url) : base(url)
    {
        Url = url;
        var data = JObject.Parse(dataJson);
        _titles = data["titles"] as JArray ?? new JArray();
        _people = data["people"] as JArray ?? new JArray();
        _spotlights = data["spotlights"] as JArray ?? new JArray();
    }

    public string Url { get; }

    protected override async Task AnswerAsync(HttpListenerContext context)
    {
        var answer = Answer(context.Request.Url);
        context.Response.StatusCode = answer == null ? 404 : 200;
        context.Response.ContentType = "application/json";
        var bytes = Encoding.UTF8.GetBytes(answer?.ToString() ?? "{}");
        await context.Response.OutputStream.WriteAsync(bytes);
        context.Response.Close();
    }

    JToken Answer(Uri url)
    {
        var parts = url.AbsolutePath.Trim('/').Split('/').Select(Uri.UnescapeDataString).ToArray();
        switch (parts[0])
        {
            case "title" when parts.Length == 2:
                return _titles.FirstOrDefault(t => (string)t["IMDbId"] == parts[1]);
            case "person" when parts.Length == 2:
                return _people.FirstOrDefault(p => (string)p["IMDbId"] == parts[1] || (string)p["ID"] == parts[1]);
            case "search":
                var query = System.Web.HttpUtility.ParseQueryString(url.Query)["query"] ?? "";
                var type = System.Web.HttpUtility.ParseQueryString(url.Query)["type"];
                return new JArray(_titles
                    .Where(t => Holds(t["Title"], query) || Holds(t["Actors"], query))
                    .Where(t => type == null || string.Equals((string)t["Type"], type, StringComparison.OrdinalIgnoreCase))
                    .Select(t => (string)t["IMDbId"]));
            case "home":
                var genres = _titles
                    .SelectMany(t => ((string)t["Genre"] ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
                        .Select(genre => (Genre: genre, Id: (string)t["IMDbId"])))
                    .GroupBy(g => g.Genre)
                    .OrderBy(g => g.Key)
                    .Select(g => new JObject { ["Title"] = g.Key, ["Items"] = string.Join(",", g.Select(x => x.Id)) });
                var collections = _titles.Select(t => t["Collection"]).OfType<JObject>().GroupBy(c => (string)c["Name"]).Select(c => c.First());
                return new JObject { ["Spotlights"] = _spotlights, ["Genres"] = new JArray(genres), ["Collections"] = new JArray(collections) };
            default:
                return null;
        }
    }

    static bool Holds(JToken field, string query) => ((string)field ?? "").Contains(query, StringComparison.OrdinalIgnoreCase);

}
