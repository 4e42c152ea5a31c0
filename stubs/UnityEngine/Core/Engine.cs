// Part of the UnityEngine stand-in (Unity can't be had here): the host's handle on the objects and the frame loop.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> sceneObjects = new List<GameObject>();
        internal static readonly List<GameObject> assets = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        private static readonly List<MonoBehaviour> pendingAwake = new List<MonoBehaviour>();
        private static readonly List<GameObject> pendingDestroys = new List<GameObject>();
        private static int buildDepth;
        private static LoopSynchronizationContext context = new LoopSynchronizationContext();

        /// <summary>Every live GameObject of the scene (inactive ones too; prefab assets not).</summary>
        public static IReadOnlyList<GameObject> Objects => sceneObjects.FindAll(go => !go.destroyed);

        /// <summary>One frame: scene load, Start, FixedUpdate, physics, Update, coroutines, async continuations,
        /// LateUpdate, destroys, input flags; then time advances by one fixed step.</summary>
        public static void Step()
        {
            InstallContext();
            // What the host's input destroyed between frames goes first, at the end of that input's frame.
            DestroyPending();
            SceneManager.LoadPending();
            for (int i = 0; i < behaviours.Count; i++)
            {
                MonoBehaviour b = behaviours[i];
                if (!b.started && b.awoken && IsLive(b))
                {
                    b.started = true;
                    Messages.Send(b, "Start");
                }
            }
            Broadcast("FixedUpdate");
            Guard(() => Physics.Simulate(Time.fixedDeltaTime));
            Broadcast("Update");
            Coroutine.RunAll();
            context.RunPending();
            Broadcast("LateUpdate");
            DestroyPending();
            Input.EndFrame();
            Time.frameCount++;
        }

        /// <summary>Steps until that much game time has passed.</summary>
        public static void Run(float seconds)
        {
            int steps = (int)Math.Ceiling(seconds / Time.fixedDeltaTime - 1e-4);
            for (int i = 0; i < steps; i++)
            {
                Step();
            }
        }

        /// <summary>Destroys every object (assets and DontDestroyOnLoad ones too) and clears time and pending work.</summary>
        public static void Reset()
        {
            DestroyRoots(sceneObjects.Concat(assets), go => false);
            sceneObjects.Clear();
            assets.Clear();
            behaviours.Clear();
            pendingAwake.Clear();
            pendingDestroys.Clear();
            Coroutine.running.Clear();
            buildDepth = 0;
            SceneManager.Reset();
            Time.frameCount = 0;
            context = new LoopSynchronizationContext();
            InstallContext();
            Input.Reset();
            Physics.Reset();
            Debug.ErrorCount = 0;
        }

        /// <summary>Runs a scene builder: Awake of what it adds waits until it returns (creation order, active only).</summary>
        public static void Build(Action build)
        {
            InstallContext();
            buildDepth++;
            try
            {
                build();
            }
            finally
            {
                if (--buildDepth == 0)
                {
                    while (pendingAwake.Count > 0)
                    {
                        MonoBehaviour[] batch = pendingAwake.ToArray();
                        pendingAwake.Clear();
                        foreach (MonoBehaviour b in batch)
                        {
                            b.awakePending = false;
                            Refresh(b);
                        }
                    }
                }
            }
        }

        /// <summary>Turns a root go and its children into a prefab asset: out of the scene, no messages, kept until Reset.</summary>
        public static void MakeAsset(GameObject go)
        {
            foreach (GameObject g in Subtree(go))
            {
                g.isAsset = true;
                sceneObjects.Remove(g);
                assets.Add(g);
            }
            RefreshTree(go);
        }

        internal static void InstallContext()
        {
            if (SynchronizationContext.Current != context)
            {
                SynchronizationContext.SetSynchronizationContext(context);
            }
        }

        internal static void Register(GameObject go)
        {
            InstallContext();
            sceneObjects.Add(go);
        }

        private static bool IsLive(MonoBehaviour b) => !b.destroyed && b.enabled && b.gameObject.activeInHierarchy;

        private static void Broadcast(string message)
        {
            int count = behaviours.Count;
            for (int i = 0; i < count && i < behaviours.Count; i++)
            {
                MonoBehaviour b = behaviours[i];
                if (b.started && IsLive(b))
                {
                    Messages.Send(b, message);
                }
            }
        }

        /// <summary>Runs the action later in this frame (or the next), with the async continuations.</summary>
        internal static void Post(Action action)
        {
            context.Post(_ => action(), null);
        }

        internal static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        /// <summary>Brings a behaviour up to date with its object's state: Awake when first active (deferred inside a
        /// builder), coroutines stopped when inactive. (No script uses OnEnable/OnDisable, so they are not sent.)</summary>
        internal static void Refresh(MonoBehaviour b)
        {
            if (b.destroyed)
            {
                return;
            }
            if (!b.awoken)
            {
                if (buildDepth > 0 && !b.awakePending)
                {
                    b.awakePending = true;
                    pendingAwake.Add(b);
                }
                if (buildDepth > 0 || !b.gameObject.activeInHierarchy)
                {
                    return;
                }
                b.awoken = true;
                Messages.Send(b, "Awake");
            }
            if (!b.gameObject.activeInHierarchy)
            {
                Coroutine.Stop(b, c => true);
            }
        }

        internal static void RefreshTree(GameObject root)
        {
            foreach (MonoBehaviour b in Subtree(root).SelectMany(go => go.components.OfType<MonoBehaviour>()).ToArray())
            {
                Refresh(b);
            }
        }

        /// <summary>root and all its descendants, parents before children.</summary>
        internal static List<GameObject> Subtree(GameObject root)
        {
            List<GameObject> found = new List<GameObject> { root };
            for (int i = 0; i < found.Count; i++)
            {
                found.AddRange(found[i].transform.children.Select(child => child.gameObject));
            }
            return found;
        }

        /// <summary>Active scene GameObjects and their components (enabled or not) of type T, in creation order.</summary>
        internal static IEnumerable<T> FindAll<T>() where T : class
        {
            return sceneObjects.Where(go => !go.destroyed && go.activeInHierarchy).ToArray()
                .SelectMany(go => (go is T self ? new[] { self } : Array.Empty<T>()).Concat(go.GetComponents<T>()));
        }

        internal static void ScheduleDestroy(GameObject target) => pendingDestroys.Add(target);

        private static void DestroyPending()
        {
            while (pendingDestroys.Count > 0)
            {
                GameObject[] batch = pendingDestroys.ToArray();
                pendingDestroys.Clear();
                Array.ForEach(batch, DestroyNow);
            }
            Compact();
        }

        private static void Compact()
        {
            sceneObjects.RemoveAll(go => go.destroyed);
            assets.RemoveAll(go => go.destroyed);
            behaviours.RemoveAll(b => b.destroyed);
        }

        /// <summary>Destroys every root not kept by DontDestroyOnLoad, with its children (prefab assets stay).</summary>
        internal static void UnloadScene()
        {
            DestroyRoots(sceneObjects, go => go.dontDestroyOnLoad);
            Compact();
        }

        private static void DestroyRoots(IEnumerable<GameObject> objects, Func<GameObject, bool> keep)
        {
            foreach (GameObject go in objects.Where(go => go.transform.parent == null && !keep(go)).ToArray())
            {
                DestroyNow(go);
            }
        }

        /// <summary>Destroys root and its children; OnDestroy goes to each behaviour that had its Awake.</summary>
        private static void DestroyNow(GameObject root)
        {
            if (root.destroyed)
            {
                return;
            }
            List<GameObject> tree = Subtree(root);
            foreach (MonoBehaviour b in tree.SelectMany(go => go.components.OfType<MonoBehaviour>()).ToArray())
            {
                if (b.awoken)
                {
                    Messages.Send(b, "OnDestroy");
                }
                Coroutine.Stop(b, c => true);
            }
            root.transform.Attach(null);
            foreach (GameObject go in tree)
            {
                go.destroyed = true;
                go.components.ForEach(c => c.destroyed = true);
            }
        }
    }
}
