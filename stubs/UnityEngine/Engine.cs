// Stand-in for the Unity player loop: scenes, the life cycle, frames, coroutines, invokes,
// SendMessage, Instantiate and Destroy. EngineHost is the part the host program drives.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>What the host does in Unity's place: registers scenes and Resources, runs frames, feeds input.</summary>
    public static class EngineHost
    {
        /// <summary>Forgets every object, scene, resource, tween, input and timer.</summary>
        public static void Reset()
        {
            foreach (GameObject go in Engine.objects.ToArray())
            {
                go.destroyed = true;
                foreach (Component c in go.components)
                {
                    c.destroyed = true;
                }
            }
            Engine.objects.Clear();
            Engine.scenes.Clear();
            Engine.resources.Clear();
            Engine.pendingDestroy.Clear();
            Engine.pendingOps.Clear();
            Engine.coroutines.Clear();
            Engine.invokes.Clear();
            Engine.pendingScene = null;
            Engine.loadedScene = string.Empty;
            Engine.building = false;
            Engine.frameCount = 0;
            Engine.time = 0;
            Engine.quit = false;
            iTween.Stop();
            Input.EndFrame();
        }

        public static float DeltaTime
        {
            get { return Engine.deltaTime; }
            set { Engine.deltaTime = value; }
        }

        public static bool QuitRequested
        {
            get { return Engine.quit; }
        }

        public static void SetScreen(int width, int height)
        {
            Screen.width = width;
            Screen.height = height;
        }

        public static void Seed(int seed)
        {
            Random.generator = new System.Random(seed);
        }

        public static void RegisterScene(string name, Action build)
        {
            Engine.scenes[name] = build;
        }

        /// <summary>A prefab: belongs to no scene, is never found, updated or awoken.</summary>
        public static GameObject CreatePrefab(string name)
        {
            GameObject go = new GameObject(name);
            go.isAsset = true;
            return go;
        }

        public static void RegisterResource(string path, GameObject asset)
        {
            asset.isAsset = true;
            Engine.resources[path] = asset;
        }

        /// <summary>Loads a scene at once, as if the player was launched there.</summary>
        public static void LoadScene(string name)
        {
            if (Engine.scenes.ContainsKey(name))
            {
                Engine.LoadSceneNow(name);
            }
            else
            {
                Debug.LogError("Level '" + name + "' is not registered");
            }
        }

        /// <summary>Input for the next frame; it is cleared once that frame has run.</summary>
        public static void SetMouse(float x, float y, bool down, bool held, bool up)
        {
            Input.mouse = new Vector3(x, y, 0);
            Input.fireDown = down;
            Input.fireHeld = held;
            Input.fireUp = up;
        }

        public static void PressKey(KeyCode key)
        {
            Input.keys.Add(key);
        }

        public static void SetTouches(params Touch[] touches)
        {
            Input.touchList = touches;
        }

        /// <summary>One frame: Starts, OnMouseDown, Updates, invokes, coroutines, tweens, end of frame.</summary>
        public static void Frame()
        {
            Engine.frameCount++;
            Engine.time += Engine.deltaTime;
            foreach (MonoBehaviour b in Engine.Behaviours())
            {
                if (b.enabledState && !b.started && !b.destroyed)
                {
                    b.started = true;
                    Engine.Call(b, "Start");
                }
            }
            if (Input.fireDown)
            {
                foreach (Camera cam in Camera.allCameras)
                {
                    RaycastHit hit;
                    if (Physics.Raycast(cam.ScreenPointToRay(Input.mouse), out hit, Mathf.Infinity, cam.cullingMask))
                    {
                        hit.transform.gameObject.SendMessage("OnMouseDown", SendMessageOptions.DontRequireReceiver);
                        break;
                    }
                }
            }
            // Unlike Unity's player loop, a frame here runs no FixedUpdate, LateUpdate or OnGUI.
            // Only Start, OnMouseDown, Update, invokes, coroutines and tweens are driven, so a
            // script relying on those other callbacks gets no calls.
            foreach (MonoBehaviour b in Engine.Behaviours())
            {
                if (b.enabledState && b.started && !b.destroyed)
                {
                    Engine.Call(b, "Update");
                }
            }
            Engine.RunInvokes();
            Engine.RunCoroutines();
            iTween.Step(Engine.deltaTime);
            Engine.EndOfFrame();
            Input.EndFrame();
        }
    }

    internal static class Engine
    {
        internal sealed class InvokeCall
        {
            internal readonly MonoBehaviour owner;
            internal readonly string methodName;
            internal readonly float rate;
            internal double next;
            internal bool cancelled;

            internal InvokeCall(MonoBehaviour owner, string methodName, double next, float rate)
            {
                this.owner = owner;
                this.methodName = methodName;
                this.next = next;
                this.rate = rate;
            }
        }

        private const double Epsilon = 1e-5;
        private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static readonly Dictionary<string, GameObject> resources = new Dictionary<string, GameObject>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        internal static readonly List<AsyncOperation> pendingOps = new List<AsyncOperation>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<InvokeCall> invokes = new List<InvokeCall>();
        private static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        private static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

        internal static string pendingScene;
        internal static string loadedScene = string.Empty;
        internal static bool building;
        internal static bool quit;
        internal static int frameCount;
        internal static double time;
        internal static float deltaTime = 1.0f / 60.0f;

        /// <summary>Every behaviour of the loaded scene, in creation order.</summary>
        internal static List<MonoBehaviour> Behaviours()
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (GameObject go in objects)
            {
                if (!go.destroyed)
                {
                    foreach (Component c in go.components)
                    {
                        if (c is MonoBehaviour b)
                        {
                            list.Add(b);
                        }
                    }
                }
            }
            return list;
        }

        /// <summary>Brings each behaviour's Awake/OnEnable/OnDisable state in line with its object.</summary>
        internal static void Sync(GameObject go, bool withChildren)
        {
            if (building || go.destroyed)
            {
                return;
            }
            foreach (Component c in go.components.ToArray())
            {
                MonoBehaviour b = c as MonoBehaviour;
                if (ReferenceEquals(b, null) || b.destroyed)
                {
                    continue;
                }
                if (!b.awoken && go.activeInHierarchy && go.InScene)
                {
                    b.awoken = true;
                    Call(b, "Awake");
                    if (b.destroyed)
                    {
                        continue;
                    }
                }
                bool wanted = b.enabled && go.activeInHierarchy && go.InScene;
                if (wanted && !b.enabledState)
                {
                    b.enabledState = true;
                    Call(b, "OnEnable");
                }
                else if (!wanted && b.enabledState)
                {
                    b.enabledState = false;
                    Call(b, "OnDisable");
                    if (!go.activeInHierarchy)
                    {
                        StopCoroutines(b, null);
                    }
                }
            }
            if (withChildren)
            {
                foreach (Transform child in go.transform.children.ToArray())
                {
                    Sync(child.gameObject, true);
                }
            }
        }

        internal static void LoadSceneNow(string name)
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (!go.destroyed && go.InScene && ReferenceEquals(go.transform.parentTransform, null))
                {
                    DestroyGameObject(go);
                }
            }
            pendingDestroy.Clear();
            objects.RemoveAll(o => o.destroyed);
            loadedScene = name;
            building = true;
            try
            {
                scenes[name]();
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
            finally
            {
                building = false;
            }
            foreach (GameObject go in objects.ToArray())
            {
                if (!go.destroyed && go.InScene)
                {
                    Sync(go, false);
                }
            }
            foreach (AsyncOperation op in pendingOps)
            {
                // Any pending asynchronous load is marked done the moment the scene swap finishes,
                // with no progress in between. In Unity such a load advances over several frames.
                op.isDone = true;
            }
            pendingOps.Clear();
        }

        internal static void RequestLoad(string name)
        {
            if (!scenes.ContainsKey(name))
            {
                Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            pendingScene = name;
        }

        internal static void EndOfFrame()
        {
            Object[] doomed = pendingDestroy.ToArray();
            pendingDestroy.Clear();
            foreach (Object o in doomed)
            {
                DestroyNow(o);
            }
            if (pendingScene != null)
            {
                string name = pendingScene;
                pendingScene = null;
                LoadSceneNow(name);
            }
            objects.RemoveAll(o => o.destroyed);
        }

        internal static void Destroy(Object obj, bool immediate)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed)
            {
                return;
            }
            if (immediate)
            {
                DestroyNow(obj);
            }
            else if (!pendingDestroy.Exists(o => ReferenceEquals(o, obj)))
            {
                pendingDestroy.Add(obj);
            }
        }

        private static void DestroyNow(Object obj)
        {
            if (obj.destroyed)
            {
                return;
            }
            if (obj is GameObject go)
            {
                DestroyGameObject(go);
            }
            else if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted.");
            }
            else
            {
                Component c = (Component)obj;
                DestroyComponent(c);
                c.owner.components.RemoveAll(x => ReferenceEquals(x, c));
            }
        }

        private static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour b)
            {
                if (b.enabledState)
                {
                    b.enabledState = false;
                    Call(b, "OnDisable");
                }
                if (b.awoken)
                {
                    Call(b, "OnDestroy");
                }
                StopCoroutines(b, null);
                foreach (InvokeCall call in invokes)
                {
                    if (ReferenceEquals(call.owner, b))
                    {
                        call.cancelled = true;
                    }
                }
            }
            c.destroyed = true;
        }

        private static void DestroyGameObject(GameObject go)
        {
            if (go.destroyed)
            {
                return;
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                DestroyGameObject(child.gameObject);
            }
            foreach (Component c in go.components.ToArray())
            {
                DestroyComponent(c);
            }
            go.destroyed = true;
            Transform parent = go.transform.parentTransform;
            if (!ReferenceEquals(parent, null))
            {
                parent.children.RemoveAll(t => ReferenceEquals(t, go.transform));
            }
        }

        /// <summary>Deep copy of a hierarchy; references inside it point at the copies.</summary>
        internal static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject copy = Clone(original, null, map);
            copy.name = original.name + "(Clone)";
            copy.transform.localPosition = position;
            copy.transform.localRotation = rotation;
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component && !(pair.Key is Transform))
                {
                    // Unity copies only serialized fields: public ones and those marked
                    // SerializeField. This copies every instance field not marked NonSerialized,
                    // private ones included. A field holding a list, array or other non-Object
                    // reference ends up shared by the original and the copy. Unity's Instantiate
                    // gives the copy its own serialized copy of such a value.
                    for (Type t = pair.Key.GetType(); t != typeof(Component); t = t.BaseType)
                    {
                        foreach (FieldInfo f in t.GetFields(Members))
                        {
                            if (!f.IsDefined(typeof(NonSerializedAttribute), false))
                            {
                                object value = f.GetValue(pair.Key);
                                Object target;
                                if (value is Object o && map.TryGetValue(o, out target))
                                {
                                    value = target;
                                }
                                f.SetValue(pair.Value, value);
                            }
                        }
                    }
                }
            }
            Sync(copy, true);
            return copy;
        }

        private static GameObject Clone(GameObject source, GameObject parent, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source.name);
            copy.layer = source.layer;
            copy.activeFlag = source.activeFlag;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            map[source] = copy;
            map[source.transform] = copy.transform;
            if (!ReferenceEquals(parent, null))
            {
                copy.transform.parentTransform = parent.transform;
                parent.transform.children.Add(copy.transform);
            }
            foreach (Component c in source.components)
            {
                if (!(c is Transform) && !c.destroyed)
                {
                    Component n = (Component)Activator.CreateInstance(c.GetType(), true);
                    copy.Attach(n);
                    map[c] = n;
                }
            }
            foreach (Transform child in source.transform.children)
            {
                Clone(child.gameObject, copy, map);
            }
            return copy;
        }

        internal static Type FindType(string name)
        {
            Type found;
            if (!types.TryGetValue(name, out found))
            {
                foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
                {
                    foreach (Type t in a.GetTypes())
                    {
                        if (t.Name == name && typeof(Component).IsAssignableFrom(t))
                        {
                            found = t;
                        }
                    }
                }
                types[name] = found;
            }
            return found;
        }

        private static MethodInfo FindMethod(Type type, string name, int parameterCount)
        {
            string key = type.FullName + ":" + name + ":" + parameterCount;
            MethodInfo found;
            if (!methods.TryGetValue(key, out found))
            {
                for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    foreach (MethodInfo m in t.GetMethods(Members))
                    {
                        if (m.Name == name && m.GetParameters().Length == parameterCount)
                        {
                            found = m;
                        }
                    }
                }
                methods[key] = found;
            }
            return found;
        }

        internal static void Call(MonoBehaviour b, string name)
        {
            MethodInfo m = FindMethod(b.GetType(), name, 0);
            if (m != null)
            {
                Run(b, m, null);
            }
        }

        internal static object CallMethod(MonoBehaviour b, string name)
        {
            MethodInfo m = FindMethod(b.GetType(), name, 0);
            if (m == null)
            {
                Debug.LogError("Method " + name + " not found on " + b.GetType().Name);
                return null;
            }
            try
            {
                return m.Invoke(b, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
                return null;
            }
        }

        /// <summary>Calls a script method as Unity does: exceptions are logged, an IEnumerator result is started.</summary>
        private static void Run(MonoBehaviour b, MethodInfo m, object[] args)
        {
            try
            {
                if (m.Invoke(b, args) is IEnumerator routine)
                {
                    StartCoroutine(b, routine, null);
                }
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
            }
            catch (ArgumentException e)
            {
                Debug.LogError(e);
            }
        }

        internal static void SendMessage(GameObject go, string name, object value, bool hasValue, SendMessageOptions options)
        {
            bool received = false;
            if (go.activeInHierarchy)
            {
                foreach (Component c in go.components.ToArray())
                {
                    MonoBehaviour b = c as MonoBehaviour;
                    if (ReferenceEquals(b, null) || b.destroyed)
                    {
                        continue;
                    }
                    MethodInfo m = hasValue ? FindMethod(b.GetType(), name, 1) ?? FindMethod(b.GetType(), name, 0)
                        : FindMethod(b.GetType(), name, 0) ?? FindMethod(b.GetType(), name, 1);
                    if (m != null)
                    {
                        received = true;
                        Run(b, m, m.GetParameters().Length == 1 ? new object[] { value } : null);
                    }
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + name + " has no receiver!");
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine(owner, routine, methodName);
            coroutines.Add(c);
            Step(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, string methodName)
        {
            foreach (Coroutine c in coroutines)
            {
                if (ReferenceEquals(c.owner, owner) && (methodName == null || c.methodName == methodName))
                {
                    c.done = true;
                }
            }
        }

        private static void Step(Coroutine c)
        {
            bool more;
            try
            {
                more = c.routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                more = false;
            }
            if (!more)
            {
                c.done = true;
                return;
            }
            object current = c.routine.Current;
            c.resumeFrame = frameCount + 1;
            c.resumeTime = current is WaitForSeconds w ? time + w.seconds : 0;
            // Unlike Unity, a yielded IEnumerator is not run as a nested coroutine that the caller
            // waits for. It and any other yielded value except WaitForSeconds, AsyncOperation and
            // Coroutine are treated like null: the routine simply resumes in the next frame's
            // coroutine pass.
            c.waitOn = current is AsyncOperation || current is Coroutine ? current : null;
        }

        internal static void RunCoroutines()
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.done)
                {
                    continue;
                }
                if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy)
                {
                    c.done = true;
                    continue;
                }
                bool waited = (c.waitOn is AsyncOperation op && !op.isDone) || (c.waitOn is Coroutine other && !other.done);
                if (frameCount >= c.resumeFrame && time + Epsilon >= c.resumeTime && !waited)
                {
                    Step(c);
                }
            }
            coroutines.RemoveAll(c => c.done);
        }

        internal static void RunInvokes()
        {
            foreach (InvokeCall call in invokes.ToArray())
            {
                if (call.cancelled)
                {
                    continue;
                }
                if (call.owner.destroyed)
                {
                    call.cancelled = true;
                    continue;
                }
                if (!call.owner.gameObject.activeInHierarchy || time + Epsilon < call.next)
                {
                    continue;
                }
                call.next += call.rate;
                // Unlike Unity, which logs an error when an invoked method cannot be found, Call
                // does nothing when no parameterless method of that name exists. A misspelt Invoke
                // or InvokeRepeating therefore fails silently here.
                Call(call.owner, call.methodName);
            }
            invokes.RemoveAll(c => c.cancelled);
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal readonly string methodName;
        internal bool done;
        internal int resumeFrame;
        internal double resumeTime;
        internal object waitOn;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            this.owner = owner;
            this.routine = routine;
            this.methodName = methodName;
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }
}
