// Stand-in for the Unity player loop: what the engine does between the scripts. The host calls
// Frame() once per frame and sets the input it reads; the rest is internal to the stand-in.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class UnityStandIn
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Awaitable> nextFrameAwaitables = new List<Awaitable>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        internal static readonly Dictionary<SpriteRenderer, bool> visibility = new Dictionary<SpriteRenderer, bool>();
        static readonly FrameContext context = new FrameContext();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        static int loading;
        static bool atEndOfFrame;

        /// <summary>Set by Application.Quit; the host ends after the frame.</summary>
        public static bool QuitRequested { get; internal set; }

        /// <summary>Every root object, the ones kept by DontDestroyOnLoad included, in creation order.</summary>
        public static IReadOnlyList<GameObject> RootObjects { get { return roots; } }

        public static NetworkReachability InternetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        public static void SetMousePosition(float x, float y) { Input.mouse = new Vector3(x, y, 0); }

        public static void SetMouseButton(int button, bool down) { Input.mouseHeld[button] = down; }

        public static void SetTouch(float x, float y, TouchPhase phase) { Input.SetTouch(new Vector2(x, y), phase); }

        public static void ClearTouch() { Input.touch = null; }

        /// <summary>One frame: input, Start, Update, coroutines, async continuations, LateUpdate,
        /// visibility, end of frame, destroys, then a pending scene load.</summary>
        public static void Frame()
        {
            SynchronizationContext.SetSynchronizationContext(context);
            Time.frameCount++;
            // Each frame advances time by exactly 1/60 s however much real time passes, where
            // Unity measures the real frame time.
            Time.unscaledDeltaTime = 1f / 60f;
            Time.deltaTime = Time.unscaledDeltaTime * Time.timeScale;
            Time.time += Time.deltaTime;
            Time.unscaledTime += Time.unscaledDeltaTime;
            Input.BeginFrame();

            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (!mb.started && !mb.destroyed && mb.isActiveAndEnabled)
                {
                    mb.started = true;
                    if (Call(mb, "Start") is IEnumerator routine) mb.StartCoroutine(routine);
                }
            }
            // FixedUpdate is never called and there is no physics step, unlike Unity's loop.
            CallAll("Update");
            RunCoroutines(false);
            foreach (Awaitable a in nextFrameAwaitables.ToArray())
            {
                nextFrameAwaitables.Remove(a);
                a.completion.TrySetResult(true);
            }
            context.RunPending();
            CallAll("LateUpdate");
            UpdateVisibility();
            atEndOfFrame = true;
            RunCoroutines(true);
            atEndOfFrame = false;
            // Destroyed objects stay until after the end-of-frame coroutines have run; Unity
            // removes them after the Update loop, before the frame is rendered.
            ProcessDestroys();
            SceneManagement.SceneManager.LoadPending();
        }

        static void CallAll(string message)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                // Behaviours run in the order their components were created; Unity's script
                // execution order has no effect here.
                if (mb.started && !mb.destroyed && mb.isActiveAndEnabled) Call(mb, message);
            }
        }

        internal static MethodInfo FindMessage(Type type, string name)
        {
            if (messages.TryGetValue((type, name), out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                found = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (found != null) break;
            }
            messages[(type, name)] = found;
            return found;
        }

        internal static object Call(MonoBehaviour mb, string message)
        {
            MethodInfo m = FindMessage(mb.GetType(), message);
            if (m == null) return null;
            try
            {
                return m.Invoke(mb, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        internal static bool SendMessageTo(GameObject go, string message)
        {
            bool received = false;
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb && FindMessage(mb.GetType(), message) != null)
                {
                    received = true;
                    Call(mb, message);
                }
            }
            return received;
        }

        internal static IEnumerable<Component> ActiveComponents()
        {
            List<Component> found = new List<Component>();
            foreach (GameObject root in roots.ToArray()) Collect(root.transform, found);
            return found;
        }

        static void Collect(Transform t, List<Component> found)
        {
            if (!t.go.activeInHierarchy) return;
            foreach (Component c in t.go.components)
            {
                if (!c.destroyed) found.Add(c);
            }
            foreach (Transform child in t.children) Collect(child, found);
        }

        // ---- Components and activation ----

        internal static Component CreateComponent(GameObject go, Type type)
        {
            if (type == typeof(RectTransform))
            {
                RectTransform rt = new RectTransform();
                go.ReplaceTransform(rt);
                return rt;
            }
            Component c = (Component)Activator.CreateInstance(type, true);
            c.go = go;
            go.components.Add(c);
            if (c is MonoBehaviour mb) behaviours.Add(mb);
            return c;
        }

        internal static void ComponentAdded(Component c)
        {
            if (loading == 0 && c is MonoBehaviour mb && c.go.activeInHierarchy) Wake(mb);
        }

        static void Wake(MonoBehaviour mb)
        {
            if (!mb.awoken)
            {
                mb.awoken = true;
                Call(mb, "Awake");
            }
            if (mb.enabled && !mb.onEnableCalled && mb.go.activeInHierarchy && !mb.destroyed)
            {
                mb.onEnableCalled = true;
                Call(mb, "OnEnable");
            }
        }

        internal static void ActivationChanged(GameObject go, bool wasActive)
        {
            if (loading > 0) return;
            bool now = go.activeInHierarchy;
            if (now && !wasActive) Activate(go);
            else if (!now && wasActive) Deactivate(go);
        }

        static void Activate(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (!go.activeInHierarchy) return;
                if (c is MonoBehaviour mb && !mb.destroyed) Wake(mb);
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                if (child.go.activeInHierarchy) Activate(child.go);
            }
        }

        static void Deactivate(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb)
                {
                    StopCoroutines(mb);
                    if (mb.onEnableCalled)
                    {
                        mb.onEnableCalled = false;
                        Call(mb, "OnDisable");
                    }
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                if (child.go.activeSelf) Deactivate(child.go);
            }
        }

        internal static void EnabledChanged(MonoBehaviour mb)
        {
            if (loading > 0 || !mb.awoken || !mb.go.activeInHierarchy) return;
            if (mb.enabled && !mb.onEnableCalled)
            {
                mb.onEnableCalled = true;
                Call(mb, "OnEnable");
            }
            else if (!mb.enabled && mb.onEnableCalled)
            {
                mb.onEnableCalled = false;
                Call(mb, "OnDisable");
            }
        }

        /// <summary>Unity's serializer never leaves a serialized event, list, array, string or
        /// serializable class null on a new component.</summary>
        internal static void InitSerializedFields(object target)
        {
            if (target.GetType().Assembly == typeof(UnityStandIn).Assembly) return;
            foreach (FieldInfo f in Serializer.Fields(target.GetType()))
            {
                if (f.GetValue(target) != null) continue;
                Type t = f.FieldType;
                if (t == typeof(string)) f.SetValue(target, "");
                else if (t.IsArray) f.SetValue(target, Array.CreateInstance(t.GetElementType(), 0));
                else if (typeof(Object).IsAssignableFrom(t) || t.IsAbstract || t.IsInterface || typeof(Delegate).IsAssignableFrom(t)) continue;
                else if (t.IsClass && (t.IsSerializable || typeof(Events.UnityEventBase).IsAssignableFrom(t) || t.IsGenericType) && t.GetConstructor(Type.EmptyTypes) != null)
                {
                    object value = Activator.CreateInstance(t);
                    if (!t.IsGenericType) InitSerializedFields(value);
                    f.SetValue(target, value);
                }
            }
        }

        // ---- Destroy ----

        internal static void Destroy(Object obj)
        {
            if (obj is null || obj.destroyed || pendingDestroy.Contains(obj)) return;
            pendingDestroy.Add(obj);
        }

        static void ProcessDestroys()
        {
            while (pendingDestroy.Count > 0)
            {
                Object obj = pendingDestroy[0];
                pendingDestroy.RemoveAt(0);
                if (obj.destroyed) continue;
                if (obj is GameObject go) DestroyGameObject(go);
                else if (obj is Component c) DestroyComponent(c);
                else obj.destroyed = true;
            }
        }

        internal static void DestroyGameObject(GameObject go)
        {
            if (go.activeInHierarchy) Deactivate(go);
            DestroyTree(go);
            Transform parent = go.transform.parentTransform;
            if (parent != null) parent.children.Remove(go.transform);
            else roots.Remove(go);
        }

        static void DestroyTree(GameObject go)
        {
            foreach (Transform child in go.transform.children.ToArray()) DestroyTree(child.go);
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb && mb.awoken) Call(mb, "OnDestroy");
                RemoveComponent(c);
            }
            go.destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                StopCoroutines(mb);
                if (mb.onEnableCalled)
                {
                    mb.onEnableCalled = false;
                    Call(mb, "OnDisable");
                }
                if (mb.awoken) Call(mb, "OnDestroy");
            }
            c.go.components.Remove(c);
            RemoveComponent(c);
        }

        static void RemoveComponent(Component c)
        {
            c.destroyed = true;
            if (c is MonoBehaviour mb)
            {
                behaviours.Remove(mb);
                StopCoroutines(mb);
            }
            if (c is SpriteRenderer sr) visibility.Remove(sr);
        }

        // ---- Scene loading ----

        /// <summary>Destroys every object not kept by DontDestroyOnLoad, runs the builder as a scene
        /// file would load, then wakes the new objects.</summary>
        internal static void LoadScene(Action builder)
        {
            foreach (GameObject root in roots.ToArray())
            {
                if (!root.keepOnLoad) DestroyGameObject(root);
            }
            int first = roots.Count;
            loading++;
            try
            {
                builder();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            finally
            {
                loading--;
            }
            foreach (GameObject root in roots.Skip(first).ToArray())
            {
                if (root.activeInHierarchy) Activate(root);
            }
        }

        // ---- Instantiate ----

        internal static Object Clone(Object original, Transform parent, bool atPosition, Vector3 position)
        {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            List<(Component, Component)> pairs = new List<(Component, Component)>();
            loading++;
            GameObject copy;
            try
            {
                copy = CloneTree(source, map, pairs);
                foreach ((Component from, Component to) in pairs) Serializer.CopyFields(from, to, map);
                copy.name = source.name + "(Clone)";
                copy.transform.SetParent(parent, false);
                if (atPosition) copy.transform.position = position;
            }
            finally
            {
                loading--;
            }
            if (copy.activeInHierarchy) Activate(copy);
            return map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            GameObject copy = new GameObject(source.name, source.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
            copy.activeFlag = source.activeFlag;
            copy.layer = source.layer;
            copy.tag = source.tag;
            map[source] = copy;
            foreach (Component c in source.components)
            {
                if (c.destroyed) continue;
                Component cc = c is Transform ? copy.transform : CreateComponent(copy, c.GetType());
                map[c] = cc;
                pairs.Add((c, cc));
            }
            foreach (Transform child in source.transform.children)
            {
                GameObject childCopy = CloneTree(child.go, map, pairs);
                childCopy.transform.SetParent(copy.transform, false);
            }
            return copy;
        }

        // ---- Coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine c = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(c);
            Advance(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine c in coroutines)
            {
                if (c.owner == (object)owner) c.stopped = true;
            }
        }

        static void Advance(Coroutine c)
        {
            try
            {
                if (!c.routine.MoveNext())
                {
                    c.stopped = true;
                    return;
                }
            }
            catch (Exception e)
            {
                c.stopped = true;
                Debug.LogException(e);
                return;
            }
            c.waitingOn = c.routine.Current;
            c.yieldFrame = Time.frameCount;
            c.yieldedAtEndOfFrame = atEndOfFrame;
            if (c.waitingOn is WaitForSeconds w) c.resumeTime = Time.time + w.seconds;
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.stopped) continue;
                bool ready;
                if (c.waitingOn is WaitForEndOfFrame)
                {
                    ready = endOfFrame && !(c.yieldedAtEndOfFrame && c.yieldFrame == Time.frameCount);
                }
                else if (endOfFrame || c.yieldFrame == Time.frameCount)
                {
                    ready = false;
                }
                else if (c.waitingOn is WaitForSeconds)
                {
                    ready = Time.time >= c.resumeTime;
                }
                else if (c.waitingOn is CustomYieldInstruction custom)
                {
                    ready = !custom.keepWaiting;
                }
                else if (c.waitingOn is Coroutine inner)
                {
                    ready = inner.stopped;
                }
                else
                {
                    // Any other yielded value, null included, resumes on the next frame; a yielded
                    // IEnumerator is not run as a nested coroutine, as Unity would run it.
                    ready = true;
                }
                if (ready) Advance(c);
            }
            coroutines.RemoveAll(c => c.stopped);
        }

        // ---- Visibility ----

        static void UpdateVisibility()
        {
            // Only Camera.main is checked, and it is treated as orthographic: a sprite counts as
            // visible when its bounds overlap the camera's rectangle in x and y. Unity checks the
            // renderer against every camera's view, the editor's scene view included.
            Camera cam = Camera.main;
            if (cam == null) return;
            Vector3 cp = cam.transform.position;
            float halfH = cam.orthographicSize;
            float halfW = halfH * cam.aspect;
            foreach (Component c in ActiveComponents())
            {
                if (!(c is SpriteRenderer sr) || !sr.enabled || sr.sprite == null) continue;
                Bounds b = sr.bounds;
                bool visible = b.max.x > cp.x - halfW && b.min.x < cp.x + halfW && b.max.y > cp.y - halfH && b.min.y < cp.y + halfH;
                visibility.TryGetValue(sr, out bool was);
                if (visible == was) continue;
                visibility[sr] = visible;
                SendMessageTo(sr.go, visible ? "OnBecameVisible" : "OnBecameInvisible");
            }
        }

        /// <summary>Runs await continuations on the frame loop, as Unity's synchronization context does.</summary>
        sealed class FrameContext : SynchronizationContext
        {
            readonly Queue<(SendOrPostCallback, object)> queue = new Queue<(SendOrPostCallback, object)>();

            public override void Post(SendOrPostCallback d, object state)
            {
                lock (queue) queue.Enqueue((d, state));
            }

            /// <summary>
            /// The callback runs at once on the calling thread; Unity's context runs a Send from
            /// another thread on the main thread and blocks until it is done.
            /// </summary>
            public override void Send(SendOrPostCallback d, object state) { d(state); }

            public override SynchronizationContext CreateCopy() { return this; }

            public void RunPending()
            {
                (SendOrPostCallback, object)[] pending;
                lock (queue)
                {
                    pending = queue.ToArray();
                    queue.Clear();
                }
                foreach ((SendOrPostCallback d, object state) in pending)
                {
                    try
                    {
                        d(state);
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
            }
        }
    }
}
