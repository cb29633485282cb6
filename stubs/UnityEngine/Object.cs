// Stand-in of the Unity engine: objects, game objects, components and their lifecycle
// (Awake, OnEnable, Start, Update, OnDisable, OnDestroy in Unity's order), Destroy at the end of
// the frame, Instantiate, coroutines and Invoke. Children and components that a script looks up
// and that the scene did not lay out come into being, as the editor's scene would hold them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Keeps Unity's object graph in memory: each GameObject holds a component list whose first
    /// entry is its transform, and root objects are listed in the Engine's scene and kept-root
    /// lists. Activation walks the tree, waking MonoBehaviours (Awake, then OnEnable), and
    /// deactivation disables them again, while Engine.loading holds both back during a scene build.
    /// Destroy only queues an object; DestroyNow later runs OnDisable and OnDestroy, reaching
    /// children before parents, and unlinks it. A coroutine is a stack of enumerators, stepped at
    /// most once per frame.
    /// </summary>
    public class Object
    {
        internal bool destroyed;
        string objectName;

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || a.destroyed;
            bool bNull = ReferenceEquals(b, null) || b.destroyed;
            if (aNull || bNull)
                return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object o) { return o != null; }

        public override bool Equals(object other) { return other is Object o && this == o; }

        public override int GetHashCode() { return base.GetHashCode(); }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        /// <summary>
        /// The delay t is ignored and the object goes at the end of the current frame, whereas
        /// Unity waits t seconds first.
        /// </summary>
        public static void Destroy(Object obj, float t = 0f)
        {
            if (obj != null && !Engine.toDestroy.Contains(obj))
                Engine.toDestroy.Add(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null)
                return;
            if (go.transform.parent != null)
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
                return;
            }
            if (Engine.sceneRoots.Remove(go))
                Engine.keptRoots.Add(go);
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (GameObject root in Engine.AllRoots())
            {
                T found = root.FindActive<T>();
                if (found != null)
                    return found;
            }
            return null;
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            GameObject source = original as GameObject ?? (original as Component).gameObject;
            GameObject copy = GameObject.CloneTree(source, parent);
            if (parent == null)
                Engine.sceneRoots.Add(copy);
            if (copy.activeInHierarchy)
                copy.Activate();
            if (original is GameObject)
                return copy as T;
            return copy.GetComponent(original.GetType()) as T;
        }


        internal Object CloneObject() { return (Object)MemberwiseClone(); }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        bool active = true;
        internal bool isAsset;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, true) { }

        /// <summary>
        /// Every object gets a RectTransform, where Unity gives objects outside a canvas a plain
        /// Transform.
        /// </summary>
        internal GameObject(string name, bool inScene)
        {
            this.name = name;
            var t = new RectTransform();
            t.gameObject = this;
            components.Add(t);
            if (inScene)
                Engine.sceneRoots.Add(this);
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return active; } }

        public bool activeInHierarchy
        {
            get
            {
                if (isAsset || destroyed)
                    return false;
                for (Transform t = transform; t != null; t = t.parent)
                    if (!t.gameObject.active)
                        return false;
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (active == value)
                return;
            bool wasActive = activeInHierarchy;
            active = value;
            if (Engine.loading)
                return;
            if (!wasActive && activeInHierarchy)
                Activate();
            else if (wasActive && !activeInHierarchy)
                Deactivate();
        }

        public static GameObject Find(string name)
        {
            foreach (GameObject root in Engine.AllRoots())
            {
                GameObject found = root.FindActiveNamed(name);
                if (found != null)
                    return found;
            }
            return null;
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetExisting(req.m_Type0) == null)
                    AddComponent(req.m_Type0);
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            if (c is MonoBehaviour b && activeInHierarchy && !Engine.loading)
                b.Wake();
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        /// <summary>The component of that type; one the scene did not lay out is added.</summary>
        public Component GetComponent(Type type)
        {
            // Unity returns null for a missing component; here a concrete Component type is added,
            // so null comes back only for abstract or non-Component types.
            Component c = GetExisting(type);
            if (c == null && !type.IsAbstract && typeof(Component).IsAssignableFrom(type))
                c = AddComponent(type);
            return c;
        }

        internal Component GetExisting(Type type)
        {
            foreach (Component c in components)
                if (type.IsInstanceOfType(c) && !c.destroyed)
                    return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (Component c in components)
                if (c is T t && !c.destroyed)
                    list.Add(t);
            return list.ToArray();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            CollectInChildren(list, includeInactive);
            return list.ToArray();
        }

        void CollectInChildren<T>(List<T> list, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy)
                return;
            list.AddRange(GetComponents<T>());
            foreach (Transform child in transform.children)
                child.gameObject.CollectInChildren(list, includeInactive);
        }

        public void SendMessage(string methodName, object value)
        {
            bool received = false;
            foreach (Component c in components.ToArray())
                if (c is MonoBehaviour b && !b.destroyed)
                {
                    MethodInfo one = FindMethod(b.GetType(), methodName, 1);
                    MethodInfo none = one == null ? FindMethod(b.GetType(), methodName, 0) : null;
                    if (one != null || none != null)
                    {
                        received = true;
                        b.Run(one ?? none, one != null ? new[] { value } : new object[0]);
                    }
                }
            if (!received)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        internal static MethodInfo FindMethod(Type type, string name, int parameters)
        {
            for (; type != null && type != typeof(object); type = type.BaseType)
                foreach (MethodInfo m in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && m.GetParameters().Length == parameters)
                        return m;
            return null;
        }

        internal void Activate()
        {
            foreach (Component c in components.ToArray())
            {
                if (!activeInHierarchy)
                    return;
                if (c is MonoBehaviour b && !b.destroyed)
                    b.Wake();
            }
            foreach (Transform child in transform.children.ToArray())
                if (child.gameObject.active && activeInHierarchy)
                    child.gameObject.Activate();
        }

        internal void Deactivate()
        {
            foreach (Component c in components.ToArray())
                if (c is MonoBehaviour b)
                {
                    b.Disable();
                    b.StopCoroutines();
                }
            foreach (Transform child in transform.children.ToArray())
                if (child.gameObject.active)
                    child.gameObject.Deactivate();
        }

        internal void CollectActive(List<MonoBehaviour> list)
        {
            if (!active || destroyed)
                return;
            foreach (Component c in components)
                if (c is MonoBehaviour b)
                    list.Add(b);
            foreach (Transform child in transform.children)
                child.gameObject.CollectActive(list);
        }

        internal T FindActive<T>() where T : Object
        {
            if (!active || destroyed)
                return null;
            if (this is T self)
                return self;
            foreach (Component c in components)
                if (c is T t && !c.destroyed)
                    return t;
            foreach (Transform child in transform.children)
            {
                T found = child.gameObject.FindActive<T>();
                if (found != null)
                    return found;
            }
            return null;
        }

        GameObject FindActiveNamed(string name)
        {
            if (!active || destroyed)
                return null;
            if (this.name == name)
                return this;
            foreach (Transform child in transform.children)
            {
                GameObject found = child.gameObject.FindActiveNamed(name);
                if (found != null)
                    return found;
            }
            return null;
        }

        internal void DestroyNow()
        {
            if (destroyed)
                return;
            if (activeInHierarchy)
                Deactivate();
            CallDestroy();
            Transform parent = transform.parent;
            if (parent != null)
                parent.children.Remove(transform);
            Engine.sceneRoots.Remove(this);
            Engine.keptRoots.Remove(this);
        }

        void CallDestroy()
        {
            foreach (Transform child in transform.children.ToArray())
                child.gameObject.CallDestroy();
            foreach (Component c in components.ToArray())
                if (!c.destroyed && !(c is Transform))
                    c.DestroyNow();
            transform.destroyed = true;
            destroyed = true;
        }

        internal void MarkDestroyed()
        {
            foreach (Transform child in transform.children)
                child.gameObject.MarkDestroyed();
            foreach (Component c in components)
                c.destroyed = true;
            destroyed = true;
        }

        /// <summary>Copies an object tree and its components (Instantiate). References between
        /// objects inside the tree are pointed at the copies; events start without listeners.</summary>
        internal static GameObject CloneTree(GameObject source, Transform parent)
        {
            var map = new Dictionary<Object, Object>();
            GameObject copy = CloneNode(source, map);
            copy.name = source.name + "(Clone)";
            copy.transform.parent = parent;
            foreach (Object o in map.Values)
                if (o is Component c && !(c is Transform))
                    RemapFields(c, map);
            return copy;
        }

        static GameObject CloneNode(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name, false);
            copy.active = source.active;
            map[source] = copy;
            Transform t = copy.transform;
            source.transform.CopyTo(t);
            map[source.transform] = t;
            foreach (Component c in source.components)
            {
                if (c is Transform || c.destroyed)
                    continue;
                var clone = (Component)c.CloneObject();
                clone.gameObject = copy;
                clone.ResetState();
                copy.components.Add(clone);
                map[c] = clone;
            }
            foreach (Transform child in source.transform.children)
                if (!child.gameObject.destroyed)
                {
                    GameObject childCopy = CloneNode(child.gameObject, map);
                    childCopy.transform.parentTransform = t;
                    t.children.Add(childCopy.transform);
                }
            return copy;
        }

        static void RemapFields(Component c, Dictionary<Object, Object> map)
        {
            for (Type type = c.GetType(); type != typeof(Component); type = type.BaseType)
                foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object value = f.GetValue(c);
                    if (value is Object o && map.TryGetValue(o, out Object mapped))
                        f.SetValue(c, mapped);
                    else if (value is Events.UnityEventBase)
                        f.SetValue(c, Activator.CreateInstance(value.GetType()));
                }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }

        public override string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public T[] GetComponents<T>() { return gameObject.GetComponents<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentsInChildren<T>(includeInactive); }

        internal virtual void ResetState() { }

        internal virtual void DestroyNow()
        {
            destroyed = true;
            gameObject.components.Remove(this);
        }
    }

    public class Behaviour : Component
    {
        bool enabledFlag = true;

        public bool enabled
        {
            get { return enabledFlag; }
            set
            {
                if (enabledFlag == value)
                    return;
                enabledFlag = value;
                if (this is MonoBehaviour b && b.awoken && gameObject.activeInHierarchy)
                {
                    if (value) b.Enable();
                    else b.Disable();
                }
            }
        }

        public bool isActiveAndEnabled { get { return enabledFlag && gameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started, enabledState;

        internal bool Runs { get { return !destroyed && enabled && enabledState && gameObject.activeInHierarchy; } }

        public static void print(object message) { Debug.Log(message); }

        internal override void ResetState()
        {
            awoken = started = enabledState = false;
        }

        internal void Wake()
        {
            if (!awoken)
            {
                awoken = true;
                CallMessage("Awake");
            }
            if (enabled && !destroyed && gameObject.activeInHierarchy)
                Enable();
        }

        internal void Enable()
        {
            if (enabledState)
                return;
            enabledState = true;
            CallMessage("OnEnable");
        }

        internal void StopCoroutines()
        {
            Engine.coroutines.ForEach(c => { if (c.owner == this) c.done = true; });
        }

        internal void Disable()
        {
            if (!enabledState)
                return;
            enabledState = false;
            CallMessage("OnDisable");
        }

        internal override void DestroyNow()
        {
            if (enabledState)
                Disable();
            StopCoroutines();
            if (awoken)
                CallMessage("OnDestroy");
            base.DestroyNow();
        }

        internal void CallMessage(string method)
        {
            MethodInfo m = GameObject.FindMethod(GetType(), method, 0);
            if (m != null)
                Run(m, new object[0]);
        }

        internal void Run(MethodInfo m, object[] args)
        {
            try { m.Invoke(this, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var state = new CoroutineState(this, routine);
            Engine.coroutines.Add(state);
            state.Step();
            return new Coroutine();
        }

        public void Invoke(string methodName, float time)
        {
            Engine.invokes.Add((this, methodName, Time.time + time));
        }
    }

    public class Transform : Component
    {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Vector3 localEulerAngles;

        public Transform parent
        {
            get { return parentTransform; }
            set { SetParent(value); }
        }

        public void SetParent(Transform newParent)
        {
            bool wasActive = gameObject.activeInHierarchy;
            if (parentTransform != null)
                parentTransform.children.Remove(this);
            else
            {
                Engine.sceneRoots.Remove(gameObject);
                Engine.keptRoots.Remove(gameObject);
            }
            // The local position is kept, so the world position follows the new parent; Unity's
            // parent setter and one-argument SetParent keep the world position instead.
            parentTransform = newParent;
            if (newParent != null)
            {
                newParent.children.Add(this);
                gameObject.isAsset = newParent.gameObject.isAsset;
            }
            if (Engine.loading)
                return;
            if (!wasActive && gameObject.activeInHierarchy)
                gameObject.Activate();
            else if (wasActive && !gameObject.activeInHierarchy)
                gameObject.Deactivate();
        }

        public Transform root
        {
            get
            {
                Transform t = this;
                while (t.parentTransform != null)
                    t = t.parentTransform;
                return t;
            }
        }

        public int childCount { get { return children.Count; } }

        /// <summary>Finds a child by path; a child the scene did not lay out comes into being.</summary>
        public Transform Find(string path)
        {
            // Unity's Find returns null for a missing path; here each missing segment becomes a
            // new child, so the result is never null.
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                Transform next = t.children.Find(c => c.name == part);
                t = next ?? t.AddChild(part);
            }
            return t;
        }

        /// <summary>The child at index; children up to it that the scene did not lay out come into being.</summary>
        public Transform GetChild(int index)
        {
            if (index < 0)
                throw new UnityException("Transform child out of bounds");
            // Unity throws for an index at or past childCount; here the gap is filled with
            // children named by their index.
            while (children.Count <= index)
                AddChild(children.Count.ToString());
            return children[index];
        }

        Transform AddChild(string childName)
        {
            var go = new GameObject(childName, false);
            go.isAsset = gameObject.isAsset;
            go.transform.parentTransform = this;
            children.Add(go.transform);
            if (go.activeInHierarchy && !Engine.loading)
                go.Activate();
            return go.transform;
        }

        public void SetAsLastSibling()
        {
            List<Transform> list = parentTransform != null ? parentTransform.children : null;
            if (list != null && list.Remove(this))
                list.Add(this);
        }

        public Vector3 position
        {
            // The world position is only the sum of local positions up the chain; Unity also
            // applies each parent's rotation and scale.
            get { return parentTransform == null ? localPosition : parentTransform.position + localPosition; }
            set { localPosition = parentTransform == null ? value : value - parentTransform.position; }
        }

        public Vector3 eulerAngles
        {
            // Angles are added per axis, where Unity composes the rotations.
            get { return parentTransform == null ? localEulerAngles : parentTransform.eulerAngles + localEulerAngles; }
            set { localEulerAngles = parentTransform == null ? value : value - parentTransform.eulerAngles; }
        }

        public Quaternion localRotation
        {
            get { return Quaternion.Euler(localEulerAngles); }
            set { localEulerAngles = value.eulerAngles; }
        }

        public void Rotate(Vector3 axis, float angle)
        {
            // The scaled axis is added to the Euler angles, where Unity composes a rotation about
            // the axis.
            localEulerAngles += axis.normalized * angle;
        }

        internal virtual void CopyTo(Transform t)
        {
            t.localPosition = localPosition;
            t.localScale = localScale;
            t.localEulerAngles = localEulerAngles;
        }

    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta = new Vector2(100, 100);

        internal override void CopyTo(Transform t)
        {
            base.CopyTo(t);
            if (t is RectTransform r)
                r.sizeDelta = sizeDelta;
        }
    }

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message) { }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    internal class CoroutineState
    {
        internal readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        float resumeAt;
        int lastFrame = -1;
        internal bool done;

        internal CoroutineState(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        internal void Step()
        {
            if (done || lastFrame == Time.frameCount || Time.time < resumeAt)
                return;
            if (owner == null || !owner.gameObject.activeInHierarchy)
            {
                done = true;
                return;
            }
            lastFrame = Time.frameCount;
            while (stack.Count > 0)
            {
                IEnumerator top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    done = true;
                    return;
                }
                if (!more)
                {
                    stack.Pop();
                    continue;
                }
                // A yielded Coroutine from a nested StartCoroutine falls through to a one-frame
                // wait, where Unity waits until that coroutine ends.
                if (top.Current is WaitForSeconds w)
                    resumeAt = Time.time + w.seconds;
                else if (top.Current is IEnumerator inner)
                {
                    stack.Push(inner);
                    continue;
                }
                return;
            }
            done = true;
        }
    }
}
