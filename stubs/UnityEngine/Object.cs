// Stand-in for Unity's UnityEngine: the object model (Object, GameObject, Component, Behaviour,
// MonoBehaviour, Transform) as the scripts use it. A destroyed object equals null; the life cycle
// (Awake, OnEnable, Start, Update, ...) is run by Engine.cs.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        private string objectName = string.Empty;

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
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return o != null;
        }

        public override bool Equals(object other)
        {
            Object o = other as Object;
            return ReferenceEquals(o, null) ? other == null && destroyed : this == o;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            // Gives the short type name, as in "Player (GameObject)", where Unity gives the
            // namespace-qualified name, as in "Player (UnityEngine.GameObject)".
            return name + " (" + GetType().Name + ")";
        }

        public static void Destroy(Object obj)
        {
            Engine.Destroy(obj, false);
        }

        public static void DestroyImmediate(Object obj)
        {
            Engine.Destroy(obj, true);
        }

        public static Object Instantiate(Object original)
        {
            // Only a GameObject can be cloned here, so any other Object, such as a component,
            // fails this cast. Unity instead clones a component together with its GameObject.
            GameObject go = (GameObject)original;
            return Engine.Instantiate(go, go.transform.position, go.transform.rotation);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Engine.Instantiate((GameObject)original, position, rotation);
        }

        /// <summary>Components of type T on active objects of the loaded scene, in creation order.</summary>
        public static T[] FindObjectsOfType<T>() where T : Component
        {
            // Only Component types are accepted here, while Unity's FindObjectsOfType takes any
            // Object type.
            List<T> found = new List<T>();
            foreach (GameObject go in Engine.objects)
            {
                if (!go.destroyed && go.InScene && go.activeInHierarchy)
                {
                    foreach (Component c in go.components)
                    {
                        if (c is T t && !c.destroyed)
                        {
                            found.Add(t);
                        }
                    }
                }
            }
            return found.ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeFlag = true;
        internal bool isAsset;
        public int layer;
        private readonly Transform myTransform;

        public GameObject(string name)
        {
            this.name = name;
            myTransform = new Transform();
            Attach(myTransform);
            Engine.objects.Add(this);
        }

        public Transform transform
        {
            get { return myTransform; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf
        {
            get { return activeFlag; }
        }

        public bool activeInHierarchy
        {
            get
            {
                Transform p = myTransform.parentTransform;
                return activeFlag && !destroyed && (ReferenceEquals(p, null) || p.gameObject.activeInHierarchy);
            }
        }

        /// <summary>False for prefabs and Resources placeholders (and everything under them).</summary>
        internal bool InScene
        {
            get { return !destroyed && !myTransform.root.gameObject.isAsset; }
        }

        internal void Attach(Component c)
        {
            c.owner = this;
            components.Add(c);
        }

        public void SetActive(bool value)
        {
            if (activeFlag == value)
            {
                return;
            }
            activeFlag = value;
            Engine.Sync(this, true);
        }

        public T GetComponent<T>() where T : Component
        {
            foreach (Component c in components)
            {
                if (c is T t && !c.destroyed)
                {
                    return t;
                }
            }
            return null;
        }

        public Component GetComponent(string type)
        {
            foreach (Component c in components)
            {
                if (c.GetType().Name == type && !c.destroyed)
                {
                    return c;
                }
            }
            return null;
        }

        public T GetComponentInChildren<T>() where T : Component
        {
            if (!activeInHierarchy)
            {
                return null;
            }
            T mine = GetComponent<T>();
            if (mine != null)
            {
                return mine;
            }
            foreach (Transform child in myTransform.children)
            {
                T found = child.gameObject.GetComponentInChildren<T>();
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(string className)
        {
            Type t = Engine.FindType(className);
            if (t == null)
            {
                Debug.LogError("AddComponent: no class named " + className);
                return null;
            }
            return AddComponent(t);
        }

        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            Engine.Sync(this, false);
            return c;
        }

        public void SendMessage(string methodName)
        {
            Engine.SendMessage(this, methodName, null, false, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            Engine.SendMessage(this, methodName, null, false, options);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            Engine.SendMessage(this, methodName, value, true, options);
        }

        public AudioSource audio
        {
            get { return GetComponent<AudioSource>(); }
        }

        public Collider collider
        {
            get { return GetComponent<Collider>(); }
        }

        public ParticleEmitter particleEmitter
        {
            get { return GetComponent<ParticleEmitter>(); }
        }

        public GUIText guiText
        {
            get { return GetComponent<GUIText>(); }
        }

        /// <summary>The first active object of the loaded scene with that name.</summary>
        public static GameObject Find(string name)
        {
            foreach (GameObject go in Engine.objects)
            {
                // The whole name is compared, so a name such as "a/b" never matches here. Unity
                // reads a name with slashes as a path through the hierarchy.
                if (!go.destroyed && go.name == name && go.InScene && go.activeInHierarchy)
                {
                    return go;
                }
            }
            return null;
        }
    }

    public class Component : Object
    {
        internal GameObject owner;

        public GameObject gameObject
        {
            get { return owner; }
        }

        public Transform transform
        {
            get { return owner.transform; }
        }

        public override string name
        {
            get { return owner.name; }
            set { owner.name = value; }
        }

        public T GetComponent<T>() where T : Component
        {
            return owner.GetComponent<T>();
        }

        public Component GetComponent(string type)
        {
            return owner.GetComponent(type);
        }

        public T GetComponentInChildren<T>() where T : Component
        {
            return owner.GetComponentInChildren<T>();
        }

        public void SendMessage(string methodName)
        {
            owner.SendMessage(methodName);
        }

        public AudioSource audio
        {
            get { return owner.audio; }
        }

        public Collider collider
        {
            get { return owner.collider; }
        }

        public ParticleEmitter particleEmitter
        {
            get { return owner.particleEmitter; }
        }

        public GUIText guiText
        {
            get { return owner.guiText; }
        }
    }

    public class Behaviour : Component
    {
        private bool isEnabled = true;

        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled == value)
                {
                    return;
                }
                isEnabled = value;
                if (!ReferenceEquals(owner, null))
                {
                    Engine.Sync(owner, false);
                }
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken;
        [NonSerialized] internal bool started;
        [NonSerialized] internal bool enabledState;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Engine.StartCoroutine(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            IEnumerator routine = Engine.CallMethod(this, methodName) as IEnumerator;
            return routine == null ? null : Engine.StartCoroutine(this, routine, methodName);
        }

        public void StopCoroutine(string methodName)
        {
            Engine.StopCoroutines(this, methodName);
        }

        public void StopAllCoroutines()
        {
            Engine.StopCoroutines(this, null);
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            Engine.invokes.Add(new Engine.InvokeCall(this, methodName, Engine.time + time, repeatRate));
        }

        public void CancelInvoke(string methodName)
        {
            foreach (Engine.InvokeCall call in Engine.invokes)
            {
                if (ReferenceEquals(call.owner, this) && call.methodName == methodName)
                {
                    call.cancelled = true;
                }
            }
        }
    }

    public sealed class Transform : Component, IEnumerable
    {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        /// <summary>Setting the parent keeps the world position, rotation and scale.</summary>
        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                Transform p = value == null ? null : value;
                for (Transform t = p; !ReferenceEquals(t, null); t = t.parentTransform)
                {
                    if (ReferenceEquals(t, this))
                    {
                        return;
                    }
                }
                Vector3 pos = position;
                Quaternion rot = rotation;
                Vector3 scale = lossyScale;
                if (!ReferenceEquals(parentTransform, null))
                {
                    parentTransform.children.RemoveAll(c => ReferenceEquals(c, this));
                }
                parentTransform = p;
                if (!ReferenceEquals(p, null))
                {
                    p.children.Add(this);
                }
                position = pos;
                rotation = rot;
                localScale = ReferenceEquals(p, null) ? scale : Divide(scale, p.lossyScale);
                Engine.Sync(gameObject, true);
            }
        }

        public Transform root
        {
            get
            {
                Transform t = this;
                while (!ReferenceEquals(t.parentTransform, null))
                {
                    t = t.parentTransform;
                }
                return t;
            }
        }

        public Vector3 position
        {
            get { return ReferenceEquals(parentTransform, null) ? localPosition : parentTransform.TransformPoint(localPosition); }
            set
            {
                localPosition = ReferenceEquals(parentTransform, null) ? value
                    : Divide(Quaternion.Inverse(parentTransform.rotation) * (value - parentTransform.position), parentTransform.lossyScale);
            }
        }

        public Quaternion rotation
        {
            get { return ReferenceEquals(parentTransform, null) ? localRotation : parentTransform.rotation * localRotation; }
            set { localRotation = ReferenceEquals(parentTransform, null) ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
        }

        public Vector3 lossyScale
        {
            get { return ReferenceEquals(parentTransform, null) ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale); }
        }

        public Vector3 TransformPoint(Vector3 point)
        {
            return position + rotation * Vector3.Scale(lossyScale, point);
        }

        /// <summary>A direct child of that name, active or not.</summary>
        public Transform Find(string name)
        {
            foreach (Transform child in children)
            {
                // Only direct children are checked and the whole name is compared. Unity's
                // Transform.Find also follows a path such as "arm/hand" down the hierarchy.
                if (!child.destroyed && child.name == name)
                {
                    return child;
                }
            }
            return null;
        }

        public Transform FindChild(string name)
        {
            return Find(name);
        }

        public IEnumerator GetEnumerator()
        {
            return children.ToArray().GetEnumerator();
        }

        private static Vector3 Divide(Vector3 a, Vector3 b)
        {
            return new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);
        }
    }
}
