// Stand-in for the game's analytics server: a small HTTP listener on this machine that issues user names
// (analytics.php?action=get_user_name) and keeps each user's last posted level and world counts
// (analytics.php?action=levels&user=NAME, form fields levels and worlds) in a JSON file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public static class AnalyticsServer
{
    static HttpListener listener;
    static string filePath;
    static readonly object fileLock = new object();

    // The address it listens at: the setting ANALYTICS_HOST, else the game's default on this machine.
    public static readonly string Host = Environment.GetEnvironmentVariable("ANALYTICS_HOST") ?? "http://127.0.0.1:8090/projects/analytics";

    // The player's boot starts the stand-in when the setting ANALYTICS_SERVER_FILE names its file.
    public static void StartIfAsked()
    {
        string file = Environment.GetEnvironmentVariable("ANALYTICS_SERVER_FILE");
        if (!string.IsNullOrEmpty(file) && listener == null)
            Start(Host, file);
    }

    public static void Start(string host, string file)
    {
        filePath = file;
        listener = new HttpListener();
        listener.Prefixes.Add(host.TrimEnd('/') + "/");
        listener.Start();
        Task.Run(Serve);
    }

    public static void Stop()
    {
        listener?.Close();
        listener = null;
    }

    static async Task Serve()
    {
        HttpListener current = listener;
        while (current.IsListening)
        {
            HttpListenerContext context;
            try
            {
                context = await current.GetContextAsync();
            }
            catch (Exception exception) when (exception is HttpListenerException || exception is ObjectDisposedException)
            {
                return;
            }
            Answer(context);
        }
    }

    static void Answer(HttpListenerContext context)
    {
        HttpListenerRequest request = context.Request;
        string answer = null;
        if (request.Url.AbsolutePath.EndsWith("/analytics.php"))
            lock (fileLock)
            {
                JObject data = File.Exists(filePath) ? JObject.Parse(File.ReadAllText(filePath)) : new JObject { ["users"] = new JObject() };
                JObject users = (JObject)data["users"];
                string user = request.QueryString["user"];
                switch (request.QueryString["action"])
                {
                    case "get_user_name":
                        answer = "user" + (users.Count + 1);
                        users[answer] = new JObject();
                        break;
                    case "levels" when request.HttpMethod == "POST" && !string.IsNullOrEmpty(user):
                        Dictionary<string, string> form = ReadForm(request);
                        users[user] = new JObject
                        {
                            ["levels"] = JToken.Parse(form.GetValueOrDefault("levels", "null")),
                            ["worlds"] = JToken.Parse(form.GetValueOrDefault("worlds", "null")),
                        };
                        answer = "OK";
                        break;
                }
                if (answer != null)
                    File.WriteAllText(filePath, data.ToString(Formatting.Indented));
            }
        context.Response.StatusCode = answer != null ? 200 : 400;
        using (StreamWriter writer = new StreamWriter(context.Response.OutputStream))
            writer.Write(answer ?? "Bad request");
    }

    static Dictionary<string, string> ReadForm(HttpListenerRequest request)
    {
        string body;
        using (StreamReader reader = new StreamReader(request.InputStream, request.ContentEncoding))
            body = reader.ReadToEnd();
        Dictionary<string, string> form = new Dictionary<string, string>();
        foreach (string pair in body.Split('&', StringSplitOptions.RemoveEmptyEntries))
        {
            string[] parts = pair.Split('=', 2);
            form[WebUtility.UrlDecode(parts[0])] = parts.Length > 1 ? WebUtility.UrlDecode(parts[1]) : "";
        }
        return form;
    }
}
