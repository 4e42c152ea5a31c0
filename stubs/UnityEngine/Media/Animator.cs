// Stand-in for UnityEngine's Animator (Unity can't be had here): bool parameters, and events the host binds to them.
using System.Collections.Generic;

namespace UnityEngine
{
    // No clips are played. In their place the host binds a parameter's value to the animation events the
    // clip would send: BindEvents("isPuff", true, "PlaySoundBlowingUp") makes SetBool("isPuff", true),
    // when it changes the value, send PlaySoundBlowingUp to this object later in the frame, after the
    // caller has returned, as a clip would (in the order given), as long as the animator is enabled and
    // its object active.
    public class Animator : Behaviour
    {
        private readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

        // Bindings are part of the "controller", so a clone made by Instantiate keeps them.
        [CopyOnInstantiate]
        private List<(string parameter, bool value, string[] events)> bindings = new List<(string, bool, string[])>();

        public void SetBool(string name, bool value)
        {
            bools.TryGetValue(name, out bool old);
            bools[name] = value;
            if (old == value || !enabled || !gameObject.activeInHierarchy)
            {
                return;
            }
            foreach ((string parameter, bool bound, string[] events) in bindings.ToArray())
            {
                if (parameter == name && bound == value)
                {
                    foreach (string eventName in events)
                    {
                        Engine.Post(() => Messages.SendMessage(gameObject, eventName, null));
                    }
                }
            }
        }

        // Host hook: when SetBool changes parameter to value, each of events is sent by name, in order,
        // to this animator's GameObject.
        public void BindEvents(string parameter, bool value, params string[] events)
        {
            bindings.Add((parameter, value, (string[])events.Clone()));
        }
    }
}
