// Stand-in for Unity.Services.Lobbies' LobbyService and Lobbies (Unity's online services can't be had here): only what the scripts call.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Unity.Services.Authentication;
using Unity.Services.Core;
using Unity.Services.Lobbies.Models;

namespace Unity.Services.Lobbies
{
    public static class LobbyService
    {
        public static LobbyServiceInstance Instance { get; } = new LobbyServiceInstance();

        /// <summary>Host hook: every kept lobby is dropped.</summary>
        public static void Reset()
        {
            Instance.Clear();
        }
    }

    /// <summary>The scripts reach the same lobby service under this name too.</summary>
    public static class Lobbies
    {
        public static LobbyServiceInstance Instance
        {
            get { return LobbyService.Instance; }
        }
    }

    public class CreateLobbyOptions
    {
        public bool IsPrivate { get; set; }
        public Dictionary<string, DataObject> Data { get; set; }
    }

    public class LobbyServiceException : Exception
    {
        public LobbyServiceException(string message) : base(message)
        {
        }
    }

    /// <summary>The lobby server, in memory: kept lobbies in creation order; signed-in callers only.</summary>
    public class LobbyServiceInstance
    {
        const string CodeLetters = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
        const int CodeLength = 6;

        readonly List<Lobby> lobbies = new List<Lobby>();
        readonly Random random = new Random();

        internal LobbyServiceInstance()
        {
        }

        /// <summary>Makes a lobby with the caller as its first player.</summary>
        public Task<Lobby> CreateLobbyAsync(string lobbyName, int maxPlayers, CreateLobbyOptions options = null)
        {
            return ServiceTask.Run(() =>
            {
                string playerId = SignedInPlayer();
                if (string.IsNullOrEmpty(lobbyName))
                {
                    throw new LobbyServiceException("A lobby needs a name.");
                }
                if (maxPlayers < 1)
                {
                    throw new LobbyServiceException("A lobby needs room for at least one player.");
                }
                var data = options?.Data != null
                    ? new Dictionary<string, DataObject>(options.Data)
                    : new Dictionary<string, DataObject>();
                var lobby = new Lobby(Guid.NewGuid().ToString("N"), NewCode(), lobbyName, maxPlayers, options != null && options.IsPrivate, data);
                lobby.Players.Add(new Player(playerId));
                lobbies.Add(lobby);
                return lobby;
            });
        }

        /// <summary>All public lobbies, in creation order.</summary>
        public Task<QueryResponse> QueryLobbiesAsync()
        {
            return ServiceTask.Run(() =>
            {
                SignedInPlayer();
                return new QueryResponse(lobbies.FindAll(l => !l.IsPrivate));
            });
        }

        /// <summary>Joins the first public lobby with room.</summary>
        public Task<Lobby> QuickJoinLobbyAsync()
        {
            return ServiceTask.Run(() =>
            {
                string playerId = SignedInPlayer();
                Lobby lobby = lobbies.Find(l => !l.IsPrivate && l.Players.Count < l.MaxPlayers);
                if (lobby == null)
                {
                    throw new LobbyServiceException("No public lobby has room.");
                }
                Join(lobby, playerId);
                return lobby;
            });
        }

        /// <summary>Joins the lobby with that code, public or private.</summary>
        public Task<Lobby> JoinLobbyByCodeAsync(string lobbyCode)
        {
            return ServiceTask.Run(() =>
            {
                string playerId = SignedInPlayer();
                Lobby lobby = lobbies.Find(l => l.LobbyCode == lobbyCode);
                if (lobby == null)
                {
                    throw new LobbyServiceException($"No lobby has the code '{lobbyCode}'.");
                }
                Join(lobby, playerId);
                return lobby;
            });
        }

        /// <summary>Records the time of the ping on the lobby.</summary>
        public Task SendHeartbeatPingAsync(string lobbyId)
        {
            return ServiceTask.Run(() =>
            {
                SignedInPlayer();
                Lobby lobby = lobbies.Find(l => l.Id == lobbyId);
                if (lobby == null)
                {
                    throw new LobbyServiceException($"No lobby has the id '{lobbyId}'.");
                }
                lobby.LastHeartbeat = DateTime.UtcNow;
            });
        }

        internal void Clear()
        {
            lobbies.Clear();
        }

        static string SignedInPlayer()
        {
            if (!AuthenticationService.Instance.IsSignedIn)
            {
                throw new LobbyServiceException("The caller is not signed in.");
            }
            return AuthenticationService.Instance.PlayerId;
        }

        /// <summary>Adds the player unless already in; a full lobby refuses a newcomer.</summary>
        static void Join(Lobby lobby, string playerId)
        {
            if (lobby.Players.Exists(p => p.Id == playerId))
            {
                return;
            }
            if (lobby.Players.Count >= lobby.MaxPlayers)
            {
                throw new LobbyServiceException($"The lobby '{lobby.Name}' is full.");
            }
            lobby.Players.Add(new Player(playerId));
        }

        string NewCode()
        {
            while (true)
            {
                var letters = new char[CodeLength];
                for (int i = 0; i < letters.Length; i++)
                {
                    letters[i] = CodeLetters[random.Next(CodeLetters.Length)];
                }
                string code = new string(letters);
                if (!lobbies.Exists(l => l.LobbyCode == code))
                {
                    return code;
                }
            }
        }
    }
}
