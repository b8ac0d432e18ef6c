// Stand-in of the Unity engine, not the engine itself: the frame that the host calls, time, input,
// the cursor and sound, with only what the scripts in src/, the example and the tests call.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    // The stand-in's own calls for the host (example/), in place of the engine's player loop.
    public static class Engine
    {
        internal static List<Object> doomed = new List<Object>();

        // Empties the scene, so that a host can build a new one.
        public static void Reset()
        {
            GameObject.all.Clear();
            doomed.Clear();
            Physics.touching.Clear();
            Input.held.Clear();
            Input.was.Clear();
            Input.mouseX = Input.mouseY = 0;
        }

        // Marks a GameObject as a prefab asset: outside the scene, only for Instantiate.
        public static void Asset(GameObject g) => g.asset = true;

        // One frame: Start for new behaviours, FixedUpdate, the physics step, Update, then the Destroys.
        public static void Frame()
        {
            for (List<MonoBehaviour> fresh; (fresh = Scripts(false)).Count > 0;)
                foreach (MonoBehaviour b in fresh)
                {
                    b.started = true;
                    Send(b, "Start");
                }
            foreach (MonoBehaviour b in Scripts(true)) Send(b, "FixedUpdate");
            Physics.Step();
            foreach (MonoBehaviour b in Scripts(true)) Send(b, "Update");
            foreach (AudioSource a in Live<AudioSource>())
                if (a.isPlaying) a.time += Time.deltaTime;
            foreach (GameObject g in doomed.OfType<GameObject>()) Kill(g);
            doomed.Clear();
            Input.was = new HashSet<string>(Input.held);
        }

        internal static List<T> Live<T>() => GameObject.all.Where(g => g.InScene).SelectMany(g => g.parts.OfType<T>()).ToList();

        static List<MonoBehaviour> Scripts(bool started) => Live<MonoBehaviour>().Where(b => b.started == started).ToList();

        // A message goes to a started script that has a method of that name, public or private.
        internal static void Send(MonoBehaviour b, string message, params object[] args)
        {
            if (b.started && !b.destroyed)
                b.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(b, args);
        }

        static void Kill(GameObject g)
        {
            foreach (Transform child in g.transform) Kill(child.gameObject);
            g.transform.p?.kids.Remove(g.transform);
            g.destroyed = true;
            foreach (Component c in g.parts) c.destroyed = true;
            GameObject.all.Remove(g);
        }
    }

    public static class Time
    {
        public static readonly float deltaTime = 0.02f;
    }

    // Keys held and mouse axes, set by the host before each frame. The left mouse button is "mouse 0".
    public static class Input
    {
        public static HashSet<string> held = new HashSet<string>();
        internal static HashSet<string> was = new HashSet<string>();
        public static float mouseX, mouseY;

        public static bool GetKey(string name) => held.Contains(name);
        public static bool GetKeyDown(string name) => held.Contains(name) && !was.Contains(name);
        public static bool GetMouseButtonDown(int button) => GetKeyDown("mouse " + button);
        public static float GetAxis(string axisName) => axisName == "Mouse X" ? mouseX : axisName == "Mouse Y" ? mouseY : 0;
    }

    public enum CursorLockMode { None, Locked }

    public static class Cursor
    {
        public static CursorLockMode lockState;
    }

    // No sound is made: a playing source only counts its time up with the frames.
    public class AudioSource : Component
    {
        public float time, volume = 1, pitch = 1;
        public bool isPlaying;
        public void Play() => isPlaying = true;
    }
}
