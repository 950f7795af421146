// Stand-in for the Unity engine (UnityEngine): the scene, its GameObjects and Transforms, copying and destroying, and the frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private string objectName = "";
        internal bool destroyed;

        public string name
        {
            get { return GetName(); }
            set { SetName(value); }
        }

        internal virtual string GetName() { return objectName; }
        internal virtual void SetName(string value) { objectName = value; }

        internal static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = IsNull(x);
            bool yNull = IsNull(y);
            if (xNull || yNull)
            {
                return xNull && yNull;
            }
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) { return !(x == y); }

        // A plain field-wise copy; GameObjects and Components are copied by Copier instead.
        internal virtual Object CloneAsset()
        {
            Object copy = (Object)MemberwiseClone();
            copy.destroyed = false;
            return copy;
        }

        internal Object ShallowCopy() { return (Object)MemberwiseClone(); }

        public static Object Instantiate(Object original)
        {
            return Copier.Copy(original, null, false);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Copier.Copy(original, parent, true);
        }

        /// <summary>
        /// The object is torn down at once: it reads as null straight away, leaves its parent and
        /// gets OnDestroy immediately, whereas Unity's Destroy waits until after the current Update
        /// loop.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (IsNull(obj))
            {
                return;
            }
            if (obj is GameObject go)
            {
                if (!IsNull(go.transform.parentTransform))
                {
                    go.transform.parentTransform.children.Remove(go.transform);
                }
                go.transform.parentTransform = null;
                DestroyHierarchy(go);
                Scene.dirty = true;
                Scene.version++;
            }
            else if (obj is Component c)
            {
                if (c is Transform)
                {
                    // Destroying a Transform is silently ignored here; Unity refuses it too, but
                    // logs an error.
                    return;
                }
                c.gameObject.components.Remove(c);
                c.destroyed = true;
                Scene.dirty = true;
                Scene.version++;
                if (c is MonoBehaviour mb)
                {
                    mb.Call(Messages.Of(mb.GetType()).OnDestroy, null);
                }
            }
            else
            {
                obj.destroyed = true;
            }
        }

        private static void DestroyHierarchy(GameObject go)
        {
            go.destroyed = true;
            foreach (Component c in go.components)
            {
                c.destroyed = true;
            }
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb)
                {
                    mb.Call(Messages.Of(mb.GetType()).OnDestroy, null);
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                DestroyHierarchy(child.gameObject);
            }
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            Scene.Compact();
            foreach (GameObject go in Scene.objects)
            {
                if (go.destroyed || go.isAsset || !go.activeInHierarchy)
                {
                    continue;
                }
                if (go is T found)
                {
                    return found;
                }
                foreach (Component c in go.components)
                {
                    if (c is T t)
                    {
                        return t;
                    }
                }
            }
            return null;
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool isAsset;
        private Transform ownTransform;
        private string ownTag = "Untagged";
        private bool ownActive = true;
        private bool activeCached;
        private int activeVersion = -1;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, new Type[0])
        {
        }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            bool rect = Array.IndexOf(components, typeof(RectTransform)) >= 0;
            SetTransform(rect ? new RectTransform() : new Transform());
            Scene.objects.Add(this);
            foreach (Type t in components)
            {
                if (t != typeof(RectTransform) && t != typeof(Transform))
                {
                    AddComponent(t);
                }
            }
        }

        // Used by the copier: a bare object with the given transform, not yet in the scene.
        internal GameObject(string name, Transform transform)
        {
            this.name = name;
            SetTransform(transform);
        }

        private void SetTransform(Transform t)
        {
            t.owner = this;
            ownTransform = t;
            components.Add(t);
        }

        public Transform transform { get { return ownTransform; } }

        public string tag
        {
            get { return ownTag; }
            set { ownTag = value; }
        }

        public bool activeSelf { get { return ownActive; } }

        public bool activeInHierarchy
        {
            get
            {
                if (activeVersion != Scene.version)
                {
                    Transform p = ownTransform.parentTransform;
                    activeCached = ownActive && (ReferenceEquals(p, null) || p.owner.activeInHierarchy);
                    activeVersion = Scene.version;
                }
                return activeCached;
            }
        }

        public void SetActive(bool value)
        {
            if (value != ownActive)
            {
                ownActive = value;
                Scene.version++;
            }
        }

        public bool CompareTag(string tag) { return ownTag == tag; }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            Component c = (Component)Activator.CreateInstance(componentType, true);
            c.owner = this;
            components.Add(c);
            Scene.version++;
            if (!isAsset)
            {
                Scene.Add(c);
            }
            if (c is MonoBehaviour mb)
            {
                // Awake runs at once even when the GameObject is inactive, here and for copies
                // made by Instantiate; Unity holds Awake back until the object first becomes
                // active.
                mb.Call(Messages.Of(componentType).Awake, null);
            }
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T t)
                {
                    return t;
                }
            }
            return default(T);
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            List<T> list = new List<T>();
            Collect(ownTransform, includeInactive, list, true);
            return list.Count > 0 ? list[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> list = new List<T>();
            Collect(ownTransform, includeInactive, list, false);
            return list.ToArray();
        }

        private static bool Collect<T>(Transform t, bool includeInactive, List<T> list, bool firstOnly)
        {
            if (includeInactive || t.owner.activeInHierarchy)
            {
                foreach (Component c in t.owner.components)
                {
                    if (c is T found)
                    {
                        list.Add(found);
                        if (firstOnly)
                        {
                            return true;
                        }
                    }
                }
            }
            foreach (Transform child in t.children)
            {
                if (Collect(child, includeInactive, list, firstOnly))
                {
                    return true;
                }
            }
            return false;
        }

        public T GetComponentInParent<T>()
        {
            // Inactive parents are searched as well; Unity's GetComponentInParent skips inactive
            // GameObjects by default.
            for (Transform t = ownTransform; t != null; t = t.parentTransform)
            {
                T found = t.owner.GetComponent<T>();
                if (found != null)
                {
                    return found;
                }
            }
            return default(T);
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            Scene.Compact();
            foreach (GameObject go in Scene.objects)
            {
                // A tag that was never defined just gives null here, and the tag setter takes any
                // string; Unity throws a UnityException for an undefined tag in both cases.
                if (!go.destroyed && !go.isAsset && go.ownTag == tag && go.activeInHierarchy)
                {
                    return go;
                }
            }
            return null;
        }

        public void SendMessage(string methodName)
        {
            foreach (Component c in components.ToArray())
            {
                if (c is MonoBehaviour mb && !c.destroyed)
                {
                    // A name with no receiver is skipped silently, and only parameterless methods
                    // are found; Unity's SendMessage by default logs an error when nothing
                    // receives the message.
                    mb.Call(Messages.Of(mb.GetType()).Find(methodName), null);
                }
            }
        }
    }

    public class Component : Object
    {
        internal GameObject owner;

        public GameObject gameObject { get { return owner; } }
        public Transform transform { get { return owner.transform; } }

        public string tag
        {
            get { return owner.tag; }
            set { owner.tag = value; }
        }

        internal override string GetName() { return owner.name; }
        internal override void SetName(string value) { owner.name = value; }

        // Clears per-instance state in a fresh copy made by Instantiate.
        internal virtual void ResetCopy()
        {
        }

        public T GetComponent<T>() { return owner.GetComponent<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return owner.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return owner.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return owner.GetComponentInParent<T>(); }
        public bool CompareTag(string tag) { return owner.CompareTag(tag); }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// Nothing sets this, so every behaviour counts as enabled; in Unity the enabled flag can
        /// be turned off, and a disabled behaviour gets no Update.
        /// </summary>
        private bool isEnabled = true;

        public bool isActiveAndEnabled { get { return isEnabled && owner.activeInHierarchy; } }

        // Whether the frame loop should run this behaviour now.
        internal bool IsLive { get { return !destroyed && isEnabled && !owner.isAsset && owner.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        internal override void ResetCopy()
        {
            started = false;
        }

        internal void Call(MethodInfo method, object[] args)
        {
            if (method != null)
            {
                // DoNotWrapExceptions lets a script's exception escape and end the rest of the
                // frame; Unity logs the exception and goes on with the other scripts.
                method.Invoke(this, BindingFlags.DoNotWrapExceptions, null, args, null);
            }
        }
    }

    public class Transform : Component
    {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        private Vector3 ownLocalPosition;
        private Quaternion ownLocalRotation = Quaternion.identity;
        private Vector3 ownLocalScale = Vector3.one;

        // Cached world values, worked out again when stale. A stale transform has only stale descendants.
        private bool stale = true;
        private static int stamps;
        internal int stamp;
        private Vector3 worldPosition;
        private Quaternion worldRotation;
        private Vector3 worldScale;
        private Vector3 axisX;
        private Vector3 axisY;
        private Vector3 axisZ;

        internal Transform()
        {
        }

        private void MarkStale()
        {
            if (stale)
            {
                return;
            }
            stale = true;
            foreach (Transform child in children)
            {
                child.MarkStale();
            }
        }

        internal void Refresh()
        {
            if (!stale)
            {
                return;
            }
            Vector3 x = ownLocalRotation * new Vector3(ownLocalScale.x, 0f, 0f);
            Vector3 y = ownLocalRotation * new Vector3(0f, ownLocalScale.y, 0f);
            Vector3 z = ownLocalRotation * new Vector3(0f, 0f, ownLocalScale.z);
            Transform p = parentTransform;
            if (ReferenceEquals(p, null))
            {
                worldPosition = ownLocalPosition;
                worldRotation = ownLocalRotation;
                worldScale = ownLocalScale;
                axisX = x;
                axisY = y;
                axisZ = z;
            }
            else
            {
                p.Refresh();
                worldPosition = p.TransformPoint(ownLocalPosition);
                worldRotation = p.worldRotation * ownLocalRotation;
                worldScale = Vector3.Scale(p.worldScale, ownLocalScale);
                axisX = p.Linear(x);
                axisY = p.Linear(y);
                axisZ = p.Linear(z);
            }
            stale = false;
            stamp = ++stamps;
        }

        private Vector3 Linear(Vector3 v)
        {
            return new Vector3(
                axisX.x * v.x + axisY.x * v.y + axisZ.x * v.z,
                axisX.y * v.x + axisY.y * v.y + axisZ.y * v.z,
                axisX.z * v.x + axisY.z * v.y + axisZ.z * v.z);
        }

        public Vector3 localPosition
        {
            get { return ownLocalPosition; }
            set { ownLocalPosition = value; MarkStale(); }
        }

        public Quaternion localRotation
        {
            get { return ownLocalRotation; }
            set { ownLocalRotation = value; MarkStale(); }
        }

        public Vector3 localScale
        {
            get { return ownLocalScale; }
            set { ownLocalScale = value; MarkStale(); }
        }

        public Vector3 position
        {
            get { Refresh(); return worldPosition; }
            set { localPosition = ReferenceEquals(parentTransform, null) ? value : parentTransform.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { Refresh(); return worldRotation; }
            set { localRotation = ReferenceEquals(parentTransform, null) ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
        }

        public Vector3 localEulerAngles
        {
            get { return ownLocalRotation.eulerAngles; }
            set { localRotation = Quaternion.Euler(value); }
        }

        public Vector3 lossyScale
        {
            get { Refresh(); return worldScale; }
        }

        public Vector3 forward { get { return rotation * Vector3.forward; } }
        public Vector3 up { get { return rotation * Vector3.up; } }

        public Transform parent
        {
            get { return parentTransform; }
            set { SetParent(value, true); }
        }

        public void SetParent(Transform parent, bool worldPositionStays = true)
        {
            if (IsNull(parent))
            {
                parent = null;
            }
            for (Transform t = parent; t != null; t = t.parentTransform)
            {
                if (t == this)
                {
                    return;
                }
            }
            Vector3 oldPosition = position;
            Quaternion oldRotation = rotation;
            Vector3 oldScale = lossyScale;
            if (parentTransform != null)
            {
                parentTransform.children.Remove(this);
            }
            parentTransform = parent;
            if (parent != null)
            {
                parent.children.Add(this);
            }
            MarkStale();
            Scene.version++;
            if (worldPositionStays)
            {
                position = oldPosition;
                rotation = oldRotation;
                Vector3 ps = parent == null ? Vector3.one : parent.lossyScale;
                localScale = new Vector3(SafeDivide(oldScale.x, ps.x), SafeDivide(oldScale.y, ps.y), SafeDivide(oldScale.z, ps.z));
            }
        }

        // Used by the copier on a fresh, parentless copy.
        internal void Attach(Transform parent)
        {
            parentTransform = parent;
            parent.children.Add(this);
            MarkStale();
        }

        public int childCount { get { return children.Count; } }

        public Transform GetChild(int index) { return children[index]; }

        public Transform Find(string path)
        {
            Transform current = this;
            foreach (string part in path.Split('/'))
            {
                Transform next = null;
                foreach (Transform child in current.children)
                {
                    if (child.owner.name == part)
                    {
                        next = child;
                        break;
                    }
                }
                if (next == null)
                {
                    return null;
                }
                current = next;
            }
            return current;
        }

        public Vector3 TransformPoint(Vector3 p)
        {
            Refresh();
            return worldPosition + Linear(p);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 inParent = ReferenceEquals(parentTransform, null) ? p : parentTransform.InverseTransformPoint(p);
            Vector3 v = Quaternion.Inverse(ownLocalRotation) * (inParent - ownLocalPosition);
            return new Vector3(SafeDivide(v.x, ownLocalScale.x), SafeDivide(v.y, ownLocalScale.y), SafeDivide(v.z, ownLocalScale.z));
        }

        private static float SafeDivide(float a, float b) { return b == 0f ? 0f : a / b; }
    }

    public class RectTransform : Transform
    {
        /// <summary>
        /// These are only stored values: changing them does not move localPosition or resize
        /// anything, as it does on Unity's RectTransform.
        /// </summary>
        public Vector2 anchoredPosition { get; set; }
        public Vector2 sizeDelta { get; set; }
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);

        internal RectTransform()
        {
        }
    }

    public static class EngineLoop
    {
        private static readonly List<MonoBehaviour> buffer = new List<MonoBehaviour>();
        private static double elapsed;

        public static void Frame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            elapsed += deltaTime;
            Time.time = (float)elapsed;
            Time.frameCount++;
            Scene.Compact();
            buffer.Clear();
            buffer.AddRange(Scene.behaviours);
            // Start and Update are interleaved per behaviour, so one behaviour's Update can run
            // before another behaviour's first Start in the same frame; Unity runs all pending
            // Start calls before any Update.
            foreach (MonoBehaviour mb in buffer)
            {
                if (!mb.IsLive)
                {
                    continue;
                }
                Messages m = Messages.Of(mb.GetType());
                if (!mb.started)
                {
                    mb.started = true;
                    mb.Call(m.Start, null);
                    if (!mb.IsLive)
                    {
                        continue;
                    }
                }
                mb.Call(m.Update, null);
            }
            Scene.Compact();
            foreach (Animator a in Scene.animators.ToArray())
            {
                if (a.IsLive)
                {
                    a.Advance(deltaTime);
                }
            }
            foreach (AudioSource s in Scene.audioSources)
            {
                s.Advance(deltaTime);
            }
            TriggerCheck.Run();
        }
    }

    // The scene's registries, in creation order. Destroyed and asset entries are dropped lazily.
    internal static class Scene
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Animator> animators = new List<Animator>();
        internal static readonly List<AudioSource> audioSources = new List<AudioSource>();
        internal static readonly List<Collider> colliders = new List<Collider>();
        internal static bool dirty;
        // Bumped by every change to the hierarchy, activity or components; cached answers check it.
        internal static int version;

        internal static void Add(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                behaviours.Add(mb);
            }
            else if (c is Animator a)
            {
                animators.Add(a);
            }
            else if (c is AudioSource s)
            {
                audioSources.Add(s);
            }
            else if (c is Collider col)
            {
                colliders.Add(col);
            }
        }

        internal static void Compact()
        {
            if (!dirty)
            {
                return;
            }
            dirty = false;
            objects.RemoveAll(g => g.destroyed || g.isAsset);
            behaviours.RemoveAll(Gone);
            animators.RemoveAll(Gone);
            audioSources.RemoveAll(Gone);
            colliders.RemoveAll(Gone);
        }

        private static bool Gone(Component c) { return c.destroyed || c.owner.isAsset; }
    }

    // The messages a MonoBehaviour type answers, found once per type.
    internal sealed class Messages
    {
        private static readonly Dictionary<Type, Messages> cache = new Dictionary<Type, Messages>();
        private readonly Type type;
        private readonly Dictionary<string, MethodInfo> byName = new Dictionary<string, MethodInfo>();
        internal readonly MethodInfo Awake;
        internal readonly MethodInfo Start;
        internal readonly MethodInfo Update;
        internal readonly MethodInfo OnDestroy;
        internal readonly MethodInfo OnTriggerEnter;

        /// <summary>
        /// The frame loop calls only Start and Update from these; Unity also sends OnEnable,
        /// OnDisable, LateUpdate and FixedUpdate, which are not looked up here.
        /// </summary>
        private Messages(Type type)
        {
            this.type = type;
            Awake = Find("Awake");
            Start = Find("Start");
            Update = Find("Update");
            OnDestroy = Find("OnDestroy");
            OnTriggerEnter = Lookup("OnTriggerEnter", new Type[] { typeof(Collider) });
        }

        internal static Messages Of(Type type)
        {
            Messages m;
            if (!cache.TryGetValue(type, out m))
            {
                m = new Messages(type);
                cache.Add(type, m);
            }
            return m;
        }

        internal MethodInfo Find(string name)
        {
            MethodInfo method;
            if (!byName.TryGetValue(name, out method))
            {
                method = Lookup(name, Type.EmptyTypes);
                byName.Add(name, method);
            }
            return method;
        }

        private MethodInfo Lookup(string name, Type[] parameters)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                MethodInfo method = t.GetMethod(name, flags, null, parameters, null);
                if (method != null)
                {
                    return method;
                }
            }
            return null;
        }
    }

    // Instantiate: copies a GameObject hierarchy into the scene, pointing references inside it at the copies.
    internal static class Copier
    {
        private static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        internal static Object Copy(Object original, Transform parent, bool hasParent)
        {
            if (Object.IsNull(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject source;
            if (original is GameObject g)
            {
                source = g;
            }
            else if (original is Component comp)
            {
                source = comp.gameObject;
            }
            else
            {
                return original.CloneAsset();
            }

            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            List<Component> copies = new List<Component>();
            GameObject root = CopyObjects(source.transform, map, copies);
            foreach (Component c in copies)
            {
                Remap(c, map);
            }

            Transform rt = root.transform;
            if (hasParent && !Object.IsNull(parent))
            {
                rt.Attach(parent);
            }
            else
            {
                rt.localPosition = source.transform.position;
                rt.localRotation = source.transform.rotation;
            }

            AddToScene(rt);
            Scene.version++;
            foreach (Component c in copies)
            {
                Scene.Add(c);
            }
            foreach (Component c in copies)
            {
                if (c is MonoBehaviour mb && !c.destroyed)
                {
                    mb.Call(Messages.Of(mb.GetType()).Awake, null);
                }
            }
            return map[original];
        }

        private static void AddToScene(Transform t)
        {
            Scene.objects.Add(t.gameObject);
            foreach (Transform child in t.children)
            {
                AddToScene(child);
            }
        }

        private static GameObject CopyObjects(Transform source, Dictionary<Object, Object> map, List<Component> copies)
        {
            Transform t;
            if (source is RectTransform sr)
            {
                // anchorMin and anchorMax are not copied, so a copy's anchors fall back to the
                // centre (0.5, 0.5); Unity's Instantiate keeps them.
                RectTransform r = new RectTransform();
                r.anchoredPosition = sr.anchoredPosition;
                r.sizeDelta = sr.sizeDelta;
                t = r;
            }
            else
            {
                t = new Transform();
            }
            t.localPosition = source.localPosition;
            t.localRotation = source.localRotation;
            t.localScale = source.localScale;

            GameObject from = source.gameObject;
            // Every copy, root included, keeps the source name; Unity's Instantiate appends
            // "(Clone)" to the root's name.
            GameObject go = new GameObject(from.name, t);
            go.tag = from.tag;
            go.SetActive(from.activeSelf);
            map[from] = go;
            map[source] = t;

            foreach (Component c in from.components)
            {
                if (c is Transform)
                {
                    continue;
                }
                // Every field is copied, serialized or not, and plain class-typed fields stay
                // shared with the original; Unity's Instantiate copies serialized fields only and
                // gives serializable class objects their own copies.
                Component copy = (Component)c.ShallowCopy();
                copy.owner = go;
                copy.ResetCopy();
                go.components.Add(copy);
                map[c] = copy;
                copies.Add(copy);
            }
            foreach (Transform child in source.children)
            {
                GameObject childCopy = CopyObjects(child, map, copies);
                childCopy.transform.Attach(t);
            }
            return go;
        }

        // Points references at the copies; gives arrays, lists and UnityEvents their own copy; drops delegates.
        private static void Remap(Component copy, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in FieldsOf(copy.GetType()))
            {
                object value = f.GetValue(copy);
                if (value == null)
                {
                    continue;
                }
                if (value is Object o)
                {
                    Object mapped;
                    if (map.TryGetValue(o, out mapped))
                    {
                        f.SetValue(copy, mapped);
                    }
                }
                else if (value is Array array)
                {
                    Array a = (Array)array.Clone();
                    for (int i = 0; i < a.Length; i++)
                    {
                        Object mapped;
                        if (a.GetValue(i) is Object e && map.TryGetValue(e, out mapped))
                        {
                            a.SetValue(mapped, i);
                        }
                    }
                    f.SetValue(copy, a);
                }
                else if (value is IList list && value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>))
                {
                    IList l = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object e in list)
                    {
                        Object mapped;
                        l.Add(e is Object eo && map.TryGetValue(eo, out mapped) ? mapped : e);
                    }
                    f.SetValue(copy, l);
                }
                else if (value is Events.IEventCopy ev)
                {
                    f.SetValue(copy, ev.CopyEvent());
                }
                else if (value is Delegate)
                {
                    f.SetValue(copy, null);
                }
            }
        }

        private static FieldInfo[] FieldsOf(Type type)
        {
            FieldInfo[] fields;
            if (!fieldCache.TryGetValue(type, out fields))
            {
                List<FieldInfo> list = new List<FieldInfo>();
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                for (Type t = type; t != null && t != typeof(Component); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(flags))
                    {
                        if (!f.FieldType.IsValueType)
                        {
                            list.Add(f);
                        }
                    }
                }
                fields = list.ToArray();
                fieldCache.Add(type, fields);
            }
            return fields;
        }
    }
}
