// Stands in for the Unity engine: objects, game objects, components, behaviours, transforms, coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        string objName;
        internal bool destroyed;
        public virtual string name { get { return objName; } set { objName = value; } }

        static bool IsNull(Object o) { return (object)o == null || o.destroyed; }
        public static bool operator ==(Object a, Object b) { return IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b); }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public override bool Equals(object o) { return o is Object ? this == (Object)o : o == null && IsNull(this); }
        public override int GetHashCode() { return base.GetHashCode(); }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        public static void Destroy(Object obj, float t = 0f) { Engine.QueueDestroy(obj, t); }
        public static void DestroyObject(Object obj, float t = 0f) { Engine.QueueDestroy(obj, t); }
        /// <summary>
        /// Marks the top of the hierarchy even when given a child object, while Unity only keeps
        /// root objects and warns for any other.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target is Component ? ((Component)target).gameObject : target as GameObject;
            if (go != null) go.transform.root.gameObject.keep = true;
        }
        public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }
        public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
        public static Object[] FindObjectsOfType(Type type)
        {
            var found = new List<Object>();
            foreach (GameObject go in Engine.AllObjects)
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) found.Add(go);
                found.AddRange(go.components.Where(c => !c.destroyed && type.IsInstanceOfType(c)));
            }
            return found.ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool selfActive = true, keep;
        public Transform transform { get; private set; }
        public string tag { get; set; }

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            tag = "Untagged";
            transform = components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            Attach(transform);
            Engine.objects.Add(this);
            foreach (Type t in components) if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }

        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return selfActive; } }
        public bool activeInHierarchy { get { return selfActive && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

        public void SetActive(bool value)
        {
            if (selfActive != value) ChangeHierarchy(() => selfActive = value);
        }

        internal void ChangeHierarchy(Action change)
        {
            var before = Subtree().Where(g => g.activeInHierarchy).ToList();
            change();
            foreach (GameObject g in before) if (!g.activeInHierarchy) g.Deactivated();
            foreach (GameObject g in Subtree().ToList()) if (g.activeInHierarchy && !before.Contains(g)) g.Activated();
        }

        internal IEnumerable<GameObject> Subtree()
        {
            yield return this;
            foreach (Transform c in transform.children.ToList())
                foreach (GameObject g in c.gameObject.Subtree()) yield return g;
        }

        internal void Activated()
        {
            if (Engine.building) return;
            foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().ToList()) b.Wake();
        }

        internal void Deactivated()
        {
            foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().ToList())
            {
                b.StopAllCoroutines();
                b.Disable();
            }
        }

        void Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            var b = c as MonoBehaviour;
            if (b != null)
            {
                Engine.behaviours.Add(b);
                if (Engine.building) Engine.pendingAwake.Add(b);
                else if (activeInHierarchy) b.Wake();
            }
            return c;
        }

        public Component GetComponent(Type type) { return components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c)); }
        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public T[] GetComponents<T>() { return components.Where(c => !c.destroyed).OfType<T>().ToArray(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return Subtree().Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.GetComponents<T>()).ToArray();
        }

        /// <summary>
        /// Compares the strings only, so a tag that was never defined just gives false, where Unity
        /// reports an error.
        /// </summary>
        public bool CompareTag(string tag) { return this.tag == tag; }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = false;
            if (activeInHierarchy)
                foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().ToList())
                    if (!b.destroyed && Engine.Message(b, methodName, value, true) != Engine.NoMethod) received = true;
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

        /// <summary>
        /// Matches the whole name only, while Unity also accepts a slash-separated path such as
        /// "Parent/Child", which finds nothing here.
        /// </summary>
        public static GameObject Find(string name) { return Engine.AllObjects.FirstOrDefault(g => g.name == name && g.activeInHierarchy); }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
        public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }
        public bool CompareTag(string tag) { return gameObject.tag == tag; }
        public Component GetComponent(Type type) { return gameObject.GetComponent(type); }
        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public T[] GetComponents<T>() { return gameObject.GetComponents<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentsInChildren<T>(includeInactive); }
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { gameObject.SendMessage(methodName, value, options); }
    }

    public class Behaviour : Component
    {
        bool on = true;
        public bool enabled
        {
            get { return on; }
            set
            {
                if (on == value) return;
                on = value;
                var b = this as MonoBehaviour;
                if (b == null || !b.awoken || !gameObject.activeInHierarchy) return;
                if (value) b.Enable(); else b.Disable();
            }
        }
        public bool isActiveAndEnabled { get { return on && gameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started, enableCalled;

        internal void Wake()
        {
            if (destroyed) return;
            if (!awoken) { awoken = true; Engine.Message(this, "Awake"); }
            if (enabled && gameObject.activeInHierarchy && !destroyed) Enable();
        }
        internal void Enable() { if (!enableCalled) { enableCalled = true; Engine.Message(this, "OnEnable"); } }
        internal void Disable() { if (enableCalled) { enableCalled = false; Engine.Message(this, "OnDisable"); } }

        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine, null); }
        public Coroutine StartCoroutine(string methodName, object value = null)
        {
            var routine = Engine.Message(this, methodName, value, true) as IEnumerator;
            if (routine == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            return Engine.StartCoroutine(this, routine, methodName);
        }
        public void StopCoroutine(string methodName) { Engine.StopCoroutines(c => c.owner == this && c.method == methodName); }
        public void StopCoroutine(IEnumerator routine) { Engine.StopCoroutines(c => c.owner == this && c.root == routine); }
        public void StopCoroutine(Coroutine routine) { Engine.StopCoroutines(c => c == routine); }
        public void StopAllCoroutines() { Engine.StopCoroutines(c => c.owner == this); }
    }

    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal string method;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done, endOfFrame;
        internal int frame;
        internal float resumeAt = float.MinValue;
        internal Coroutine waitFor;
        internal AsyncOperation waitOp;

        internal bool Ready
        {
            get
            {
                return !endOfFrame && Time.frameCount > frame && Time.time >= resumeAt
                    && (waitFor == null || waitFor.done) && (waitOp == null || waitOp.isDone);
            }
        }

        internal void Step()
        {
            endOfFrame = false; waitFor = null; waitOp = null; resumeAt = float.MinValue;
            while (stack.Count > 0)
            {
                IEnumerator e = stack.Peek();
                bool more;
                try { more = e.MoveNext(); }
                catch (Exception ex) { Debug.LogException(ex); done = true; return; }
                if (done) return;
                if (!more) { stack.Pop(); continue; }
                object y = e.Current;
                if (y is IEnumerator) { stack.Push((IEnumerator)y); continue; }
                frame = Time.frameCount;
                if (y is WaitForSeconds) resumeAt = Time.time + ((WaitForSeconds)y).seconds;
                else if (y is WaitForEndOfFrame) endOfFrame = true;
                else if (y is Coroutine) waitFor = (Coroutine)y;
                else if (y is AsyncOperation) waitOp = (AsyncOperation)y;
                return;
            }
            done = true;
            foreach (Coroutine w in Engine.coroutines.Where(w => !w.done && w.waitFor == this).ToList()) w.Step();
        }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentTr;
        public Vector3 localPosition { get; set; }
        public Vector3 localEulerAngles { get; set; }
        public Vector3 localScale { get; set; }

        internal Transform() { localScale = Vector3.one; }

        public Transform parent { get { return parentTr; } set { SetParent(value); } }
        public Transform root { get { return parentTr == null ? this : parentTr.root; } }
        /// <summary>
        /// Adds the parent's position to the local offset and ignores the parent's rotation and
        /// scale, which Unity applies: a child at local (1,0,0) under a parent at (5,0,0) scaled by
        /// 2 reads (6,0,0) here and (7,0,0) in Unity.
        /// </summary>
        public Vector3 position
        {
            get { return parentTr == null ? localPosition : parentTr.position + localPosition; }
            set { localPosition = parentTr == null ? value : value - parentTr.position; }
        }
        /// <summary>
        /// Adds angles axis by axis instead of composing rotations, so it agrees with Unity only
        /// for rotations about one axis, and values are not wrapped into 0 to 360 as Unity's are.
        /// </summary>
        public Vector3 eulerAngles
        {
            get { return parentTr == null ? localEulerAngles : parentTr.eulerAngles + localEulerAngles; }
            set { localEulerAngles = parentTr == null ? value : value - parentTr.eulerAngles; }
        }

        public void SetParent(Transform p) { SetParent(p, true); }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == parentTr) return;
            Vector3 pos = position, rot = eulerAngles;
            gameObject.ChangeHierarchy(() =>
            {
                if (parentTr != null) parentTr.children.Remove(this);
                parentTr = p;
                if (p != null) p.children.Add(this);
            });
            if (worldPositionStays) { position = pos; eulerAngles = rot; }
        }
    }

    public class RectTransform : Transform { }
}
