// Stand-in for the Unity engine (UnityEngine.dll): objects, game objects, components and transforms,
// with only the members that the project's files call. Not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        public virtual string name { get; set; }

        // A destroyed object compares equal to null, as in Unity.
        public static bool operator ==(Object x, Object y)
        {
            bool xNull = x is null || x.destroyed;
            bool yNull = y is null || y.destroyed;
            if (xNull || yNull)
                return xNull && yNull;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) => !(x == y);

        public override bool Equals(object other) => other is Object o ? this == o : other is null && destroyed;

        public override int GetHashCode() => base.GetHashCode();

        public override string ToString() => name + " (" + GetType().FullName + ")";

        /// <summary>Destroys at the end of the frame; OnDestroy runs then.</summary>
        public static void Destroy(Object obj)
        {
            if (obj != null)
                Engine.destroyQueue.Add(obj);
        }

        internal virtual void DestroyNow() => destroyed = true;

        /// <summary>
        /// Only a GameObject can be copied, and any other object throws NotSupportedException.
        /// Unity also copies components and other objects. The copy also keeps the original's name,
        /// where Unity adds "(Clone)".
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            if (original is GameObject go)
            {
                // The whole tree is copied first, so that each copied part can be linked to the
                // copy's counterparts before anything in the copy wakes.
                Dictionary<Object, Object> copies = new Dictionary<Object, Object>();
                GameObject copy = go.Copy(null, copies);
                foreach (Object part in copies.Values)
                    (part as Component)?.Relink(copies);
                copy.SetActive(copy.activeSelf);
                return (T)(Object)copy;
            }
            throw new NotSupportedException("Instantiate copies GameObjects only");
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        private bool activeSelfField = true;

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            bool rect = Array.IndexOf(components, typeof(RectTransform)) >= 0;
            Attach(rect ? new RectTransform() : new Transform());
            Engine.gameObjects.Add(this);
            foreach (Type t in components)
                if (t != typeof(RectTransform) && t != typeof(Transform))
                    AddComponent(t);
        }

        public Transform transform { get; private set; }

        public bool activeSelf => activeSelfField;

        public bool activeInHierarchy => !destroyed && activeSelfField && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>Behaviours added while inactive get Awake when the object is activated.</summary>
        public void SetActive(bool value)
        {
            // Activating sends only Awake, and only to behaviours that have not had it.
            // Deactivating sends nothing. Unity also sends OnEnable and OnDisable, which this stub
            // never does.
            activeSelfField = value;
            if (activeInHierarchy)
                AwakeAll();
        }

        private void AwakeAll()
        {
            foreach (Component c in components.ToArray())
                if (c is MonoBehaviour mb)
                    mb.WakeUp();
            foreach (Transform child in transform)
                if (child.gameObject.activeSelf)
                    child.gameObject.AwakeAll();
        }

        private Component Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
            if (c is Transform t)
                transform = t;
            return c;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            Component c = Attach((Component)Activator.CreateInstance(type));
            if (c is MonoBehaviour mb)
            {
                Engine.behaviours.Add(mb);
                // A behaviour added to an active object gets only Awake here, where Unity follows
                // it with OnEnable.
                if (activeInHierarchy)
                    mb.WakeUp();
            }
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
                if (!c.destroyed && type.IsInstanceOfType(c))
                    return c;
            return null;
        }

        internal GameObject Copy(Transform parent, Dictionary<Object, Object> copies)
        {
            GameObject copy = new GameObject(name);
            copies[this] = copy;
            copy.activeSelfField = activeSelfField;
            copy.components.Clear();
            foreach (Component c in components)
            {
                Component clone = c.Clone();
                copies[c] = clone;
                copy.Attach(clone);
                if (clone is MonoBehaviour mb)
                    Engine.behaviours.Add(mb);
            }
            copy.transform.parent = parent;
            foreach (Transform child in transform)
                child.gameObject.Copy(copy.transform, copies);
            return copy;
        }

        internal override void DestroyNow()
        {
            foreach (Transform child in transform)
                child.gameObject.DestroyNow();
            foreach (Component c in components.ToArray())
                c.DestroyNow();
            transform.parent = null;
            Engine.gameObjects.Remove(this);
            base.DestroyNow();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        internal Component Clone()
        {
            Component c = (Component)MemberwiseClone();
            c.CloneFields();
            return c;
        }

        internal virtual void CloneFields() { }

        /// <summary>
        /// In a copy, a field that points at a part of the copied tree, alone or in an array or list,
        /// points at the copy's part; arrays and lists are the copy's own, and events start empty.
        /// </summary>
        internal void Relink(Dictionary<Object, Object> copies)
        {
            // Events come back empty here, while Unity's copy keeps a UnityEvent's persistent
            // listeners.
            for (Type t = GetType(); t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    f.SetValue(this, Relinked(f.GetValue(this), copies));
        }

        private static object Relinked(object value, Dictionary<Object, Object> copies)
        {
            if (value is Object o)
                return copies.TryGetValue(o, out Object copy) ? copy : o;
            if (value is UnityEvent)
                return Activator.CreateInstance(value.GetType());
            IList list = value is Array array ? (IList)array.Clone()
                : value is IList && value.GetType().IsGenericType ? (IList)Activator.CreateInstance(value.GetType(), value) : null;
            if (list == null)
                return value;
            for (int i = 0; i < list.Count; i++)
                list[i] = Relinked(list[i], copies);
            return list;
        }

        internal override void DestroyNow()
        {
            if (destroyed)
                return;
            if (this is MonoBehaviour mb)
            {
                Engine.behaviours.Remove(mb);
                // Only OnDestroy is sent, where Unity first sends OnDisable to a behaviour that
                // was enabled.
                if (mb.awoken)
                    Engine.Send(mb, "OnDestroy");
            }
            gameObject.components.Remove(this);
            base.DestroyNow();
        }
    }

    public class Behaviour : Component { }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;

        internal override void CloneFields()
        {
            awoken = false;
            started = false;
        }

        internal void WakeUp()
        {
            if (awoken)
                return;
            awoken = true;
            Engine.Send(this, "Awake");
        }

        /// <summary>Runs the routine to its first yield now; the player loop resumes it.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine co = new Coroutine(this, routine);
            Engine.coroutines.Add(co);
            co.Step();
            return co;
        }
    }

    public class ScriptableObject : Object { }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentField;
        internal List<Transform> children = new List<Transform>();

        internal override void CloneFields()
        {
            parentField = null;
            children = new List<Transform>();
        }

        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        public Transform parent
        {
            get => parentField;
            // Local position, rotation and scale stay as they are, unlike Unity's parent setter,
            // which keeps the world placement and so changes the local values.
            set
            {
                parentField?.children.Remove(this);
                parentField = value;
                value?.children.Add(this);
            }
        }

        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];

        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition { get; set; }
    }
}
