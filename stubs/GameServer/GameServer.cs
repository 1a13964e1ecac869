// Stand-in for the game's online server (its clock, the friends and their scores, gifts and mail requests): answers on this machine from a JSON data file, no network.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

public static class GameServer
{
    static string filePath;
    static ServerData data;

    // Where the server keeps its state: env var GAMESERVER_FILE, else gameserver.json in the working folder; the
    // first use starts it from GameServer.json shipped beside the program.
    public static string FilePath
    {
        get => filePath ?? Environment.GetEnvironmentVariable("GAMESERVER_FILE") ?? "gameserver.json";
        set
        {
            filePath = value;
            data = null;
        }
    }

    static ServerData Data => data ??= JsonConvert.DeserializeObject<ServerData>(File.ReadAllText(File.Exists(FilePath) ? FilePath : Path.Combine(AppContext.BaseDirectory, "GameServer.json")));

    // The server's clock: this machine's, moved as the player's `clock` command moves the device clock.
    public static DateTime UtcNow => EngineHost.UtcNow;

    public static List<ServerFriend> Friends => Data.friends;

    public static List<ServerRequest> Requests => Data.requests;

    public static List<ServerRequest> Sent => Data.sent;

    public static void DeleteRequest(string requestId)
    {
        Data.requests.RemoveAll(x => x.id == requestId);
        Save();
    }

    // A request from the local player to a friend (a gift, or a wish for one), recorded as sent.
    public static void Send(string friendId, string type, string gift)
    {
        Data.sent.Add(new ServerRequest { id = Guid.NewGuid().ToString("N"), friend = friendId, type = type, gift = gift });
        Save();
    }

    // A request from a friend to the local player, waiting in the mailbox.
    public static void Receive(string friendId, string type, string gift)
    {
        Data.requests.Add(new ServerRequest { id = Guid.NewGuid().ToString("N"), friend = friendId, type = type, gift = gift });
        Save();
    }

    static void Save()
    {
        File.WriteAllText(FilePath, JsonConvert.SerializeObject(Data, Formatting.Indented));
    }

    public class ServerData
    {
        public List<ServerFriend> friends = new List<ServerFriend>();
        public List<ServerRequest> requests = new List<ServerRequest>();
        public List<ServerRequest> sent = new List<ServerRequest>();
    }

    public class ServerFriend
    {
        public string id;
        public string name;
        public int lastLevel;
        public Dictionary<int, int> scores = new Dictionary<int, int>();
    }

    // A mail request: "Gift" (a gift) or "Wish" (a gift asked for); friend is the other side.
    public class ServerRequest
    {
        public string id;
        public string friend;
        public string type;
        public string gift;
    }
}
