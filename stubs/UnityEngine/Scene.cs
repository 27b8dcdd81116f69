// A plain stand-in for the Unity engine: the frame loop, the scene, prefabs and the scene loader's
// field setting. This is the host's part.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Scene
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<KeyValuePair<Object, float>> destroys = new List<KeyValuePair<Object, float>>();
        static readonly List<Routine> routines = new List<Routine>();
        static readonly Dictionary<(System.Type, string), MethodInfo> messages = new Dictionary<(System.Type, string), MethodInfo>();
        const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static int frameCount;

        class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator routine;
            public float due;
        }

        // Runs frames for the given seconds of game time.
        public static void Run(float seconds)
        {
            for (int i = (int)(seconds / Time.deltaTime + 0.5f); i > 0; i--) { Step(); }
        }

        // One frame: Awake, Start, FixedUpdate, Update, due coroutines, LateUpdate, due destroys with
        // their OnDestroy.
        public static void Step()
        {
            Time.time = ++frameCount * Time.deltaTime;
            foreach (MonoBehaviour b in Behaviours().Where(b => !b.awoken)) { Send(b, "Awake"); }
            foreach (MonoBehaviour b in Behaviours().Where(b => !b.started))
            {
                b.started = true;
                Send(b, "Start");
            }
            // FixedUpdate runs exactly once per frame here; Unity may run it zero or more times
            // per frame, by its own fixed timestep.
            SendToStarted("FixedUpdate");
            SendToStarted("Update");
            foreach (Routine r in routines.ToList())
            {
                if (r.owner == null) { routines.Remove(r); }
                else if (routines.Contains(r) && r.due <= Time.time + 0.001f) { Advance(r); }
            }
            SendToStarted("LateUpdate");
            foreach (KeyValuePair<Object, float> d in destroys.Where(d => d.Value <= Time.time + 0.001f).ToList())
            {
                destroys.Remove(d);
                Kill(d.Key);
            }
        }

        // Clears the scene for a fresh start.
        public static void Clear()
        {
            foreach (GameObject g in objects.ToList()) { Kill(g); }
            routines.Clear();
            destroys.Clear();
            frameCount = 0;
            Time.time = 0f;
        }

        // A GameObject kept out of the scene, that only Instantiate clones.
        public static GameObject Prefab(string name)
        {
            GameObject prefab = new GameObject(name);
            objects.Remove(prefab);
            return prefab;
        }

        // Sets a serialized field by name, as the scene loader does.
        public static void Set(object target, string field, object value)
        {
            for (System.Type t = target.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(field, Members);
                if (f != null)
                {
                    f.SetValue(target, value);
                    return;
                }
            }
            throw new System.MissingFieldException(target.GetType().Name, field);
        }

        internal static void Awake(GameObject g)
        {
            foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>().ToList()) { Send(b, "Awake"); }
            foreach (Transform child in g.transform.children) { Awake(child.gameObject); }
        }

        internal static void StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Routine r = new Routine { owner = owner, routine = routine };
            routines.Add(r);
            Advance(r);
        }

        internal static void StopCoroutine(IEnumerator routine)
        {
            routines.RemoveAll(r => r.routine == routine);
        }

        // Runs to the next yield: a WaitForSeconds resumes it after that game time, null next frame.
        static void Advance(Routine r)
        {
            if (r.routine.MoveNext())
            {
                r.due = Time.time + Mathf.Max((r.routine.Current as WaitForSeconds)?.seconds ?? 0f, 0.01f);
            }
            else
            {
                routines.Remove(r);
            }
        }

        static List<MonoBehaviour> Behaviours()
        {
            return objects.SelectMany(g => g.components).OfType<MonoBehaviour>().ToList();
        }

        static void SendToStarted(string message)
        {
            foreach (MonoBehaviour b in Behaviours().Where(b => b.started)) { Send(b, message); }
        }

        // Messages are found by name on the class and its base classes, private ones included.
        static void Send(MonoBehaviour b, string message)
        {
            if (message == "Awake") { b.awoken = true; }
            (System.Type, string) key = (b.GetType(), message);
            if (!messages.TryGetValue(key, out MethodInfo method))
            {
                for (System.Type t = key.Item1; method == null && t != null; t = t.BaseType)
                {
                    method = t.GetMethod(message, Members, null, System.Type.EmptyTypes, null);
                }
                messages[key] = method;
            }
            // An exception from a message passes straight out and ends the frame, whereas Unity
            // logs it and goes on with the other scripts.
            method?.Invoke(b, BindingFlags.DoNotWrapExceptions, null, null, null);
        }

        static void Kill(Object obj)
        {
            obj.destroyed = true;
            if (obj is GameObject g)
            {
                objects.Remove(g);
                foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>().Where(b => b.awoken)) { Send(b, "OnDestroy"); }
                foreach (Component c in g.components) { c.destroyed = true; }
                foreach (Transform child in g.transform.children) { Kill(child.gameObject); }
            }
            else if (obj is Component c)
            {
                // A destroyed component is only removed and gets no OnDestroy here, though Unity
                // calls OnDestroy on a destroyed MonoBehaviour.
                c.gameObject.components.Remove(c);
            }
        }
    }
}
