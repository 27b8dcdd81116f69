// A plain stand-in for the Unity engine: objects, components and transforms.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        // Clones a GameObject with its children and components; the clone's Awake runs at once.
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            // Only a GameObject can be cloned here; a component makes the cast give null and the
            // call throws, while Unity clones the component's GameObject and returns the copied
            // component.
            GameObject clone = (original as GameObject).Clone();
            clone.transform.position = position;
            clone.transform.rotation = rotation;
            Scene.Awake(clone);
            return clone as T;
        }

        public static void Destroy(Object obj, float t = 0f)
        {
            Scene.destroys.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
        }

        // There is one scene, so nothing is unloaded.
        public static void DontDestroyOnLoad(Object target)
        {
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return Scene.objects.SelectMany(g => g.components.Cast<Object>().Prepend(g)).OfType<T>().ToArray();
        }

        // A destroyed object equals null, as in Unity.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed;
            bool bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return this == other as Object;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public int layer;
        public Transform transform;
        internal List<Component> components = new List<Component>();

        // Joins the scene.
        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Scene.objects.Add(this);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        Component AddComponent(Type type)
        {
            foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (!components.Exists(required.type.IsInstanceOfType)) { AddComponent(required.type); }
            }
            // Awake is not called here but at the next Scene.Step, whereas Unity runs Awake during
            // AddComponent on an active object.
            Component component = (Component)Activator.CreateInstance(type, true);
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() where T : Component
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            // A tag that is not defined gives null in this stub, unlike Unity, which throws.
            return Scene.objects.Find(g => g.tag == tag);
        }

        internal GameObject Clone()
        {
            GameObject clone = new GameObject(name) { tag = tag, layer = layer };
            clone.components.Clear();
            foreach (Component component in components) { component.CloneTo(clone); }
            clone.transform = clone.GetComponent<Transform>();
            foreach (Transform child in transform.children) { child.gameObject.Clone().transform.SetParent(clone.transform, false); }
            return clone;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        internal bool awoken, started;

        public T GetComponent<T>() where T : Component
        {
            return gameObject.GetComponent<T>();
        }

        // Field values are copied, as Unity's clone does.
        internal virtual Component CloneTo(GameObject clone)
        {
            // This is a shallow copy: fields that point at objects in the original's hierarchy
            // still point at the originals, while Unity redirects them to the matching clones.
            Component copy = (Component)MemberwiseClone();
            copy.gameObject = clone;
            copy.awoken = copy.started = false;
            clone.components.Add(copy);
            return copy;
        }
    }

    public class MonoBehaviour : Component
    {
        public void StartCoroutine(IEnumerator routine)
        {
            Scene.StartCoroutine(this, routine);
        }

        public void StopCoroutine(IEnumerator routine)
        {
            Scene.StopCoroutine(routine);
        }
    }

    public class WaitForSeconds
    {
        internal float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public enum Space { World }

    public class Transform : Component
    {
        Vector3 localPosition;
        Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = new Vector3(1f, 1f, 1f);
        Transform parent;
        internal List<Transform> children = new List<Transform>();

        // World space: children follow their parent.
        public Vector3 position
        {
            get { return parent == null ? localPosition : parent.position + parent.rotation * localPosition; }
            set { localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position); }
        }

        public Quaternion rotation
        {
            get { return parent == null ? localRotation : parent.rotation * localRotation; }
            set { localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value; }
        }

        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
            }
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        // +Z toward the point, +Y up.
        public void LookAt(Vector3 worldPosition)
        {
            Vector3 f = (worldPosition - position).normalized;
            rotation = Quaternion.Euler(Mathf.Atan2(-f.y, Mathf.Sqrt(f.x * f.x + f.z * f.z)) * Mathf.Rad2Deg, Mathf.Atan2(f.x, f.z) * Mathf.Rad2Deg, 0f);
        }

        // In local space.
        public void Rotate(Vector3 axis, float angle)
        {
            localRotation = localRotation * Quaternion.AngleAxis(angle, axis);
        }

        public void Translate(Vector3 translation, Space relativeTo)
        {
            position += translation;
        }

        internal override Component CloneTo(GameObject clone)
        {
            Transform copy = (Transform)base.CloneTo(clone);
            copy.parent = null;
            copy.children = new List<Transform>();
            return copy;
        }
    }

    public class SerializeField : Attribute
    {
    }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    public class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max)
        {
        }
    }

    public class ExecuteInEditMode : Attribute
    {
    }

    public class RequireComponent : Attribute
    {
        public Type type;

        public RequireComponent(Type requiredComponent)
        {
            type = requiredComponent;
        }
    }
}

namespace UnityEngine.UI
{
    // A placeholder: the namespace that DifficultyIncreaseAnimation imports.
    public class Text
    {
    }
}
