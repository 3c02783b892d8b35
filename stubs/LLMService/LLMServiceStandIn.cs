// Stand-in for the LLM service (an OpenAI-compatible chat server such as llama.cpp's server or the OpenAI API),
// which cannot be had here. A plain HTTP server on this machine that answers POST /v1/chat/completions (whole or
// streamed as server-sent events), GET /v1/models, and ChatPage's chat service (a POST of the history as a JSON array). Its reply is computed from the request: the model's name,
// the number of images sent, and the last user message.
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace WhisperUI.Stubs;

public sealed class LLMServiceStandIn : LocalHttpServer
{
    /// <summary>The base URL to give the chat client, e.g. http://localhost:PORT/v1.</summary>
    public string Url { get; }

    /// <summary>The JSON body of the last chat request.</summary>
    public JObject LastRequest { get; private set; }

    public LLMServiceStandIn() : this(FreeUrl()) { }

    LLMServiceStandIn(string url) : base(url)
    {
        Url = url + "v1";
    }

    /// <summary>The reply to a chat request.</summary>
    public static string Reply(JObject request)
    {
        var messages = (JArray)request["messages"];
        var last = messages.LastOrDefault(m => (string)m["role"] == "user");
        var content = last?["content"];
        var text = content is JArray parts
            ? string.Join("\n", parts.Where(p => (string)p["type"] == "text").Select(p => (string)p["text"]))
            : (string)content;
        var images = messages.SelectMany(m => m["content"] as JArray ?? new JArray()).Count(p => (string)p["type"] == "image_url");
        return $"[{request["model"]}]{(images > 0 ? $" ({images} images)" : "")} {text}";
    }

    protected override async Task AnswerAsync(HttpListenerContext context)
    {
        var response = context.Response;
        response.ContentType = "application/json";
        if (context.Request.HttpMethod == "GET" && context.Request.Url.AbsolutePath.EndsWith("/models"))
        {
            await WriteAsync(response, new JObject { ["object"] = "list", ["data"] = new JArray(new JObject { ["id"] = "stand-in", ["object"] = "model" }) }.ToString());
            response.Close();
            return;
        }
        using var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8);
        var body = await reader.ReadToEndAsync();
        if (body.TrimStart().StartsWith('['))
        {
            // ChatPage's chat service: the history as a JSON array of messages in, the reply as plain text out.
            response.ContentType = "text/plain";
            await WriteAsync(response, $"[chat-service] {JArray.Parse(body).LastOrDefault()?["Message"]}");
            response.Close();
            return;
        }
        var request = JObject.Parse(body);
        LastRequest = request;
        var reply = Reply(request);
        var id = "chatcmpl-" + Guid.NewGuid().ToString("N");
        var created = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        if ((bool?)request["stream"] == true)
        {
            response.ContentType = "text/event-stream";
            response.SendChunked = true;
            foreach (var word in reply.Split(' '))
            {
                var chunk = new JObject
                {
                    ["id"] = id, ["object"] = "chat.completion.chunk", ["created"] = created, ["model"] = request["model"],
                    ["choices"] = new JArray(new JObject { ["index"] = 0, ["delta"] = new JObject { ["role"] = "assistant", ["content"] = word + " " }, ["finish_reason"] = null }),
                };
                await WriteAsync(response, $"data: {chunk.ToString(Formatting.None)}\n\n");
            }
            var end = new JObject
            {
                ["id"] = id, ["object"] = "chat.completion.chunk", ["created"] = created, ["model"] = request["model"],
                ["choices"] = new JArray(new JObject { ["index"] = 0, ["delta"] = new JObject(), ["finish_reason"] = "stop" }),
            };
            await WriteAsync(response, $"data: {end.ToString(Formatting.None)}\n\ndata: [DONE]\n\n");
        }
        else
        {
            await WriteAsync(response, new JObject
            {
                ["id"] = id, ["object"] = "chat.completion", ["created"] = created, ["model"] = request["model"],
                ["choices"] = new JArray(new JObject
                {
                    ["index"] = 0, ["finish_reason"] = "stop",
                    ["message"] = new JObject { ["role"] = "assistant", ["content"] = reply },
                }),
                ["usage"] = new JObject { ["prompt_tokens"] = 1, ["completion_tokens"] = 1, ["total_tokens"] = 2 },
            }.ToString(Formatting.None));
        }
        response.Close();
    }

    static async Task WriteAsync(HttpListenerResponse response, string text)
    {
        var bytes = Encoding.UTF8.GetBytes(text);
        await response.OutputStream.WriteAsync(bytes);
        await response.OutputStream.FlushAsync();
    }

}
