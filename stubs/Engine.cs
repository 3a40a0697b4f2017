// A stand-in for the Unity engine, not the engine: the frame loop that the start drives, and the
// engine's static services (time, input, random numbers, log, quit).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// The player loop: each frame runs Start once for new behaviours, then Update, then resumes the
    /// coroutines. Engine messages are private methods, called by name.
    /// </summary>
    public static class Engine
    {
        internal class Routine
        {
            public IEnumerator body;
            public float wait;
            public bool done;
        }

        public static void RunFrame(float realSeconds)
        {
            Time.deltaTime = realSeconds * Time.timeScale;
            List<MonoBehaviour> behaviours = Behaviours();
            foreach (MonoBehaviour behaviour in behaviours)
            {
                if (Runs(behaviour) && !behaviour.started)
                {
                    behaviour.started = true;
                    Call(behaviour, "Start");
                }
            }
            foreach (MonoBehaviour behaviour in behaviours)
            {
                if (Runs(behaviour) && behaviour.started) Call(behaviour, "Update");
            }
            foreach (MonoBehaviour behaviour in behaviours)
            {
                foreach (Routine routine in behaviour.routines.ToArray())
                {
                    if (behaviour.destroyed || routine.done) continue;
                    routine.wait -= Time.deltaTime;
                    // A small tolerance, so that float steps summing to the wait do not cost a frame.
                    if (routine.wait <= 1e-5f) Resume(routine);
                }
                behaviour.routines.RemoveAll(routine => routine.done);
            }
            Input.EndFrame();
        }

        // Every behaviour of the scene as it stands now, so that objects made or destroyed meanwhile
        // do not disturb the caller's loop.
        internal static List<MonoBehaviour> Behaviours()
        {
            List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
            foreach (GameObject gameObject in GameObject.all)
            {
                foreach (Component component in gameObject.components)
                {
                    if (component is MonoBehaviour behaviour) behaviours.Add(behaviour);
                }
            }
            return behaviours;
        }

        static bool Runs(MonoBehaviour behaviour)
        {
            return !behaviour.destroyed && behaviour.enabled && behaviour.gameObject.activeInHierarchy;
        }

        internal static void Resume(Routine routine)
        {
            if (!routine.body.MoveNext())
            {
                routine.done = true;
                return;
            }
            WaitForSeconds wait = routine.body.Current as WaitForSeconds;
            routine.wait = wait == null ? 0 : wait.seconds;
        }

        internal static void Awaken(GameObject gameObject)
        {
            foreach (Component component in gameObject.components.ToArray())
            {
                if (component is MonoBehaviour behaviour) Awaken(behaviour);
            }
            foreach (Transform child in gameObject.transform.children.ToArray())
            {
                if (child.gameObject.activeSelf) Awaken(child.gameObject);
            }
        }

        internal static void Awaken(MonoBehaviour behaviour)
        {
            if (behaviour.awoken) return;
            behaviour.awoken = true;
            Call(behaviour, "Awake");
        }

        internal static void Call(MonoBehaviour behaviour, string message)
        {
            MethodInfo method = behaviour.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
            if (method != null) method.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, null, null);
        }
    }

    public static class Time
    {
        public static float deltaTime;
        public static float timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;
    }

    public enum KeyCode
    {
        Return,
        Escape,
        Space,
        A,
        D,
        H,
        R,
        S,
        W,
        UpArrow,
        DownArrow,
        RightArrow,
        LeftArrow,
        LeftControl,
        RightControl
    }

    /// <summary>
    /// Keys and the wheel are set by the start for one frame; Press and Scroll are the stand-in's own.
    /// </summary>
    public static class Input
    {
        static HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        static float wheel;

        public static void Press(KeyCode key)
        {
            keysDown.Add(key);
        }

        public static void Scroll(float amount)
        {
            wheel = amount;
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return keysDown.Contains(key);
        }

        public static bool GetKey(KeyCode key)
        {
            return keysDown.Contains(key);
        }

        public static float GetAxis(string axisName)
        {
            return axisName == "Mouse ScrollWheel" ? wheel : 0f;
        }

        internal static void EndFrame()
        {
            keysDown.Clear();
            wheel = 0f;
        }
    }

    public static class Random
    {
        static System.Random generator = new System.Random();

        public static float value
        {
            get { return (float)generator.NextDouble(); }
        }

        public static void InitState(int seed)
        {
            generator = new System.Random(seed);
        }

        // The maximum is left out, as in Unity's int overload.
        public static int Range(int minInclusive, int maxExclusive)
        {
            return generator.Next(minInclusive, maxExclusive);
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine("log: " + message);
        }
    }

    public static class Application
    {
        public static void Quit()
        {
            foreach (MonoBehaviour behaviour in Engine.Behaviours())
            {
                Engine.Call(behaviour, "OnApplicationQuit");
            }
        }
    }
}
