// Stand-in of the Unity engine, not the engine itself: objects, components and the scene, with only
// what the scripts in src/, the example and the tests call.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }
        internal bool destroyed;

        static bool Gone(Object o) => ReferenceEquals(o, null) || o.destroyed;
        public static bool operator ==(Object a, Object b) => Gone(a) ? Gone(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !Gone(o);

        // A copy with its children and components; fields that point into the original point at the copy.
        public static GameObject Instantiate(GameObject original)
        {
            var map = new Dictionary<Object, Object>();
            GameObject copy = original.Copy(map);
            copy.name = original.name + "(Clone)";
            foreach (var c in map.Values.OfType<Component>())
                foreach (var f in c.GetType().GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic))
                    if (f.GetValue(c) is Object o && map.TryGetValue(o, out Object to)) f.SetValue(c, to);
            return copy;
        }

        /// <summary>
        /// Only GameObjects are removed at the end of the frame; a Component passed here stays,
        /// unlike Unity, which removes that component.
        /// </summary>
        public static void Destroy(Object o) => Engine.doomed.Add(o);

        public static T[] FindObjectsOfType<T>() where T : Component => Engine.Live<T>().ToArray();
    }

    public sealed class GameObject : Object
    {
        internal static List<GameObject> all = new List<GameObject>();
        internal List<Component> parts = new List<Component>();
        internal bool active = true, asset;

        public GameObject(string name)
        {
            this.name = name;
            Add(new Transform());
            all.Add(this);
        }

        public Transform transform => (Transform)parts[0];
        public T AddComponent<T>() where T : Component, new() => (T)Add(new T());
        public T GetComponent<T>() where T : Component => parts.OfType<T>().FirstOrDefault();
        public void SetActive(bool value) => active = value;

        public static GameObject Find(string name) => all.FirstOrDefault(g => g.name == name && g.InScene);

        // Active, not destroyed, and under no prefab asset.
        internal bool InScene => active && !destroyed && (transform.p is Transform t ? t.gameObject.InScene : !asset);

        Component Add(Component c)
        {
            c.go = this;
            parts.Add(c);
            return c;
        }

        internal GameObject Copy(Dictionary<Object, Object> map)
        {
            var g = new GameObject(name) { active = active };
            map[this] = g;
            map[transform] = g.transform;
            g.transform.localPosition = transform.localPosition;
            g.transform.localRotation = transform.localRotation;
            foreach (Component c in parts.Skip(1)) map[c] = g.Add(c.Clone());
            foreach (Transform child in transform) child.gameObject.Copy(map).transform.SetParent(g.transform, false);
            return g;
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject => go;
        public Transform transform => go.transform;
        public override string name { get => go.name; set => go.name = value; }
        public T GetComponent<T>() where T : Component => go.GetComponent<T>();
        internal Component Clone() => (Component)MemberwiseClone();
    }

    public class MonoBehaviour : Component
    {
        internal bool started;
    }

    public class Transform : Component, IEnumerable
    {
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        internal Transform p;
        internal List<Transform> kids = new List<Transform>();

        public int childCount => kids.Count;
        public Transform GetChild(int index) => kids[index];
        /// <summary>
        /// Only a direct child's exact name matches, unlike Unity, which also takes a path such as
        /// "a/b".
        /// </summary>
        public Transform Find(string name) => kids.FirstOrDefault(k => k.name == name);
        public IEnumerator GetEnumerator() => kids.ToArray().GetEnumerator();

        public Vector3 position
        {
            get => p ? p.position + p.rotation * localPosition : localPosition;
            set => localPosition = p ? Quaternion.Inverse(p.rotation) * (value - p.position) : value;
        }

        public Quaternion rotation
        {
            get => p ? p.rotation * localRotation : localRotation;
            set => localRotation = p ? Quaternion.Inverse(p.rotation) * value : value;
        }

        public Vector3 up => rotation * Vector3.up;
        public Vector3 right => rotation * Vector3.right;
        public Vector3 forward => rotation * Vector3.forward;

        // Degrees from 0 to 360, in the order of Quaternion.Euler.
        public Vector3 eulerAngles => new Vector3(Degrees(Mathf.Asin(-forward.y)), Degrees(Mathf.Atan2(forward.x, forward.z)), Degrees(Mathf.Atan2(right.y, up.y)));
        static float Degrees(float radians) => (radians / Mathf.Deg2Rad + 360) % 360;

        public void Rotate(Vector3 eulers) => localRotation = localRotation * Quaternion.Euler(eulers.x, eulers.y, eulers.z);

        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            Vector3 pos = position;
            Quaternion rot = rotation;
            p?.kids.Remove(this);
            p = newParent;
            p?.kids.Add(this);
            if (!worldPositionStays) return;
            position = pos;
            rotation = rot;
        }
    }
}
