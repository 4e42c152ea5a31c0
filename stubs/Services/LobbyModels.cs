// Stand-in for Unity.Services.Lobbies.Models (Unity's online services can't be had here): only what the scripts call.
using System;
using System.Collections.Generic;

namespace Unity.Services.Lobbies.Models
{
    /// <summary>A lobby as the in-memory lobby service keeps it (callers get the kept object itself).</summary>
    public class Lobby
    {
        internal Lobby(string id, string lobbyCode, string name, int maxPlayers, bool isPrivate, Dictionary<string, DataObject> data)
        {
            Id = id;
            LobbyCode = lobbyCode;
            Name = name;
            MaxPlayers = maxPlayers;
            IsPrivate = isPrivate;
            Data = data;
            Players = new List<Player>();
        }

        public string Id { get; }
        public string LobbyCode { get; }
        public string Name { get; }
        public int MaxPlayers { get; }
        public bool IsPrivate { get; }
        public Dictionary<string, DataObject> Data { get; }

        /// <summary>The host first, then those who joined; read by the tests, not by the scripts.</summary>
        public List<Player> Players { get; }

        /// <summary>When the last heartbeat ping came (UTC), null before any; read by the tests, not by the scripts.</summary>
        public DateTime? LastHeartbeat { get; internal set; }
    }

    public class Player
    {
        internal Player(string id)
        {
            Id = id;
        }

        public string Id { get; }
    }

    public class DataObject
    {
        public enum VisibilityOptions
        {
            Public,
        }

        public DataObject(VisibilityOptions visibility, string value)
        {
            Value = value;
        }

        public string Value { get; }
    }

    public class QueryResponse
    {
        internal QueryResponse(List<Lobby> results)
        {
            Results = results;
        }

        public List<Lobby> Results { get; }
    }
}
