// Stand-in for Unity.Services.Core's UnityServices (Unity's online services can't be had here): only what the scripts call.
using System.Threading.Tasks;

namespace Unity.Services.Core
{
    public enum ServicesInitializationState
    {
        Uninitialized,
        Initialized,
    }

    public class InitializationOptions
    {
        internal string Profile { get; private set; }

        /// <summary>Names the profile that sign-in uses; each profile keeps its own player.</summary>
        public InitializationOptions SetProfile(string profile)
        {
            Profile = profile;
            return this;
        }
    }

    public static class UnityServices
    {
        internal const string DefaultProfile = "default";

        public static ServicesInitializationState State { get; private set; }

        /// <summary>The profile taken from the last InitializationOptions (read by sign-in).</summary>
        internal static string Profile { get; private set; } = DefaultProfile;

        /// <summary>
        /// Host hook: while set, the sign-in, lobby and relay servers can't be reached, as with no
        /// network; setting up the services needs no server.
        /// </summary>
        public static bool Offline { get; set; }

        /// <summary>Initializes with the default profile, or keeps the current one if already initialized.</summary>
        public static Task InitializeAsync()
        {
            if (State != ServicesInitializationState.Initialized)
            {
                Profile = DefaultProfile;
            }
            State = ServicesInitializationState.Initialized;
            return Task.CompletedTask;
        }

        /// <summary>Initializes (again) with the options' profile, the default one if none was set.</summary>
        public static Task InitializeAsync(InitializationOptions options)
        {
            Profile = options?.Profile ?? DefaultProfile;
            State = ServicesInitializationState.Initialized;
            return Task.CompletedTask;
        }

        /// <summary>Host hook: back to uninitialized with the default profile, online.</summary>
        public static void Reset()
        {
            State = ServicesInitializationState.Uninitialized;
            Profile = DefaultProfile;
            Offline = false;
        }
    }
}
