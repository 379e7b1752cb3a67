// Stand-in for Unity's player loop, coroutines, time and scene loading. Engine is the
// stand-in's own class, not Unity's API: the host registers its scene builders there and runs frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    /// <summary>
    /// The frame loop: the objects of the scene, the scene builders by name, and Run.
    /// </summary>
    public static class Engine
    {
        public const int FramesPerSecond = 30;

        public static readonly Dictionary<string, Action> Builders = new Dictionary<string, Action>();
        public static readonly List<GameObject> Scene = new List<GameObject>();

        /// <summary>
        /// Raised at the end of every frame, for what advances with the frames (tweens).
        /// </summary>
        public static event Action Frame;

        internal static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        internal static int FrameCount;

        private static readonly Dictionary<(Type, string), MethodInfo> Methods = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>
        /// Runs the game for that many seconds of frames, and at least one frame.
        /// </summary>
        public static void Run(float seconds)
        {
            int frames = Math.Max(1, (int)Math.Round(seconds * FramesPerSecond));
            for (int i = 0; i < frames; i++)
            {
                Step();
            }
        }

        private static void Step()
        {
            FrameCount++;
            SceneManagement.SceneManager.LoadPending();
            var behaviours = Scene.Where(gameObject => gameObject.activeInHierarchy)
                .SelectMany(gameObject => gameObject.components).OfType<MonoBehaviour>().ToList();
            foreach (var behaviour in behaviours.Where(behaviour => !behaviour.started))
            {
                behaviour.started = true;
                if (Call(behaviour, "Start") is IEnumerator routine)
                    behaviour.StartCoroutine(routine);
            }

            foreach (var behaviour in behaviours.Where(behaviour => behaviour.gameObject.activeInHierarchy))
            {
                Call(behaviour, "Update");
            }

            foreach (var coroutine in Coroutines.ToArray())
            {
                coroutine.Step();
            }

            Frame?.Invoke();
        }

        private static object Call(MonoBehaviour behaviour, string name)
        {
            var key = (behaviour.GetType(), name);
            if (!Methods.TryGetValue(key, out var method))
            {
                for (var type = key.Item1; type != null && method == null; type = type.BaseType)
                {
                    method = type.GetMethod(name, BindingFlags.DeclaredOnly | BindingFlags.Instance |
                        BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                }

                Methods[key] = method;
            }

            return method?.Invoke(behaviour, null);
        }
    }

    /// <summary>
    /// A running coroutine: a stack of enumerators resumed once a frame, or when its wait ends.
    /// </summary>
    public class Coroutine
    {
        private readonly MonoBehaviour _owner;
        private readonly Stack<IEnumerator> _routines = new Stack<IEnumerator>();
        private float _resumeAt;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            _owner = owner;
            _routines.Push(routine);
            Engine.Coroutines.Add(this);
            Step();
        }

        internal void Step()
        {
            if (_owner.gameObject.destroyed)
                _routines.Clear();
            if (_routines.Count > 0 && Time.time < _resumeAt)
                return;
            while (_routines.Count > 0)
            {
                var routine = _routines.Peek();
                if (!routine.MoveNext())
                {
                    _routines.Pop();
                    continue;
                }

                if (routine.Current is WaitForSeconds wait)
                {
                    _resumeAt = Time.time + wait.seconds;
                    return;
                }

                if (routine.Current is IEnumerator inner)
                {
                    _routines.Push(inner);
                    continue;
                }

                return;
            }

            Engine.Coroutines.Remove(this);
        }
    }

    /// <summary>
    /// Suspends a coroutine for a time.
    /// </summary>
    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    /// <summary>
    /// Suspends a coroutine while keepWaiting is true.
    /// </summary>
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current => null;

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public void Reset()
        {
        }
    }

    /// <summary>
    /// Game time, counted in frames.
    /// </summary>
    public static class Time
    {
        public static float time => (float)Engine.FrameCount / Engine.FramesPerSecond;

        public static float deltaTime => 1f / Engine.FramesPerSecond;
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// Loads a scene at the next frame: the scene's objects are destroyed and its builder runs.
    /// </summary>
    public static class SceneManager
    {
        private static string _pending;

        public static event UnityAction<string> sceneLoaded;

        public static void LoadScene(string sceneName)
        {
            _pending = sceneName;
        }

        internal static void LoadPending()
        {
            if (_pending == null)
                return;
            var sceneName = _pending;
            _pending = null;
            foreach (var gameObject in Engine.Scene)
            {
                gameObject.destroyed = true;
            }

            Engine.Scene.Clear();
            Engine.Builders[sceneName]();
            sceneLoaded?.Invoke(sceneName);
        }
    }
}
