// Stand-in for Unity.Services.Authentication's AuthenticationService (Unity's online services can't be had here): only what the scripts call.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Unity.Services.Core;

namespace Unity.Services.Authentication
{
    public static class AuthenticationService
    {
        public static AuthenticationServiceInstance Instance { get; } = new AuthenticationServiceInstance();

        /// <summary>Host hook: signed out, and every profile's cached player forgotten.</summary>
        public static void Reset()
        {
            Instance.Clear();
        }
    }

    /// <summary>The sign-in server, in memory: one anonymous player per profile.</summary>
    public class AuthenticationServiceInstance
    {
        readonly Dictionary<string, string> playerByProfile = new Dictionary<string, string>();
        string profile;

        internal AuthenticationServiceInstance()
        {
        }

        /// <summary>Read by LobbyTest and the lobby service.</summary>
        public bool IsSignedIn { get; private set; }

        /// <summary>The signed-in player's id, or null; read by the lobby service and the tests.</summary>
        public string PlayerId
        {
            get { return IsSignedIn ? playerByProfile[profile] : null; }
        }

        /// <summary>Signs in under the current profile, reusing its cached player or making a new one.</summary>
        public Task SignInAnonymouslyAsync()
        {
            return ServiceTask.Run(() =>
            {
                if (UnityServices.State != ServicesInitializationState.Initialized)
                {
                    throw new InvalidOperationException("Unity services are not initialized; call UnityServices.InitializeAsync first.");
                }
                if (IsSignedIn)
                {
                    throw new InvalidOperationException("A player is already signed in.");
                }
                profile = UnityServices.Profile;
                if (!playerByProfile.ContainsKey(profile))
                {
                    playerByProfile[profile] = Guid.NewGuid().ToString("N");
                }
                IsSignedIn = true;
            });
        }

        /// <summary>Signs out; with clearCredentials the current profile's cached player is dropped, so the next sign-in makes a new one.</summary>
        public void SignOut(bool clearCredentials = false)
        {
            if (clearCredentials)
            {
                playerByProfile.Remove(IsSignedIn ? profile : UnityServices.Profile);
            }
            IsSignedIn = false;
        }

        internal void Clear()
        {
            playerByProfile.Clear();
            profile = null;
            IsSignedIn = false;
        }
    }
}
