// Stand-in for the Unity engine: the frame loop and the pointer events (stand-in-only; the host and
// the tests call RunFrame, Reset, Click, Hover, Unhover and NewPrefab).
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class EngineLoop
    {
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<Object> destroyQueue = new List<Object>();
        internal static string pendingScene;
        internal static GameObject hovered;
        static List<MonoBehaviour> loading;
        static Dictionary<KeyValuePair<Type, string>, MethodInfo> methods = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();

        internal static List<GameObject> Live()
        {
            return objects.FindAll(go => !go.destroyed);
        }

        static List<MonoBehaviour> Behaviours()
        {
            var list = new List<MonoBehaviour>();
            foreach (GameObject go in Live())
                if (go.activeInHierarchy)
                    foreach (Component c in go.components)
                        if (c is MonoBehaviour) list.Add((MonoBehaviour)c);
            return list;
        }

        public static void RunFrame()
        {
            MouseOnColliders();
            List<MonoBehaviour> all = Behaviours();
            foreach (MonoBehaviour b in all)
                if (!b.started && Alive(b) && b.enabled_) { b.started = true; Send(b, "Start"); }
            foreach (MonoBehaviour b in all)
                if (b.started && Alive(b) && b.enabled_) Send(b, "Update");
            foreach (MonoBehaviour b in all)
                if (Alive(b))
                    foreach (Coroutine c in b.coroutines.ToArray())
                        if (c.frame != Time.frameCount) c.Step();
            foreach (MonoBehaviour b in all)
                if (b.started && Alive(b) && b.enabled_) Send(b, "LateUpdate");
            foreach (Event e in Input.GuiEvents())
            {
                Event.current = e;
                foreach (MonoBehaviour b in all)
                    if (Alive(b) && b.enabled_) Send(b, "OnGUI");
            }
            Event.current = null;
            foreach (MonoBehaviour b in all) b.coroutines.RemoveAll(c => c.done);
            while (destroyQueue.Count > 0)
            {
                Object[] queue = destroyQueue.ToArray();
                destroyQueue.Clear();
                foreach (Object o in queue) DestroyNow(o);
            }
            if (pendingScene != null) LoadScene();
            objects.RemoveAll(go => go.destroyed);
            Time.Advance();
            Input.EndFrame();
        }

        // A blank prefab: an asset outside the scene, as the inspector's prefab fields hold one.
        public static GameObject NewPrefab(string name, bool rectTransform)
        {
            return new GameObject(name, rectTransform, true);
        }

        public static void Reset()
        {
            foreach (GameObject go in Live())
                if (go.transform.parent == null) DestroyNow(go);
            objects.Clear();
            destroyQueue.Clear();
            pendingScene = null;
            hovered = null;
            SceneManager.activeScene = "";
            Time.Reset();
            Screen.SetResolution(1280, 720, false);
            Random.rng = new System.Random();
            Input.Reset();
            PlayerPrefs.DeleteAll();
            Resources.cache.Clear();
            Application.quitRequested = false;
        }

        static bool Alive(MonoBehaviour b)
        {
            return !b.destroyed && b.gameObject.activeInHierarchy;
        }

        static void LoadScene()
        {
            string scene = pendingScene;
            pendingScene = null;
            foreach (GameObject go in Live())
                if (go.transform.parent == null && !go.keptOnLoad) DestroyNow(go);
            SceneManager.activeScene = scene;
            // As when Unity loads a scene, Awake and OnEnable run once all its objects are built.
            loading = new List<MonoBehaviour>();
            try { SceneManager.builders[scene](); }
            finally
            {
                List<MonoBehaviour> built = loading;
                loading = null;
                foreach (MonoBehaviour b in built)
                    if (!b.awoken) Wake(b);
            }
        }

        // Calls a Unity message (Awake, Update, OnMouseDown, ...) by name, at any access level.
        // As in Unity, an exception is logged and the frame goes on.
        internal static void Send(MonoBehaviour b, string message)
        {
            var key = new KeyValuePair<Type, string>(b.GetType(), message);
            MethodInfo m;
            if (!methods.TryGetValue(key, out m))
            {
                for (Type t = b.GetType(); m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    m = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                methods[key] = m;
            }
            if (m == null) return;
            // The return value is discarded, so a Start written as an IEnumerator never runs its
            // body, unlike Unity, which runs such a Start as a coroutine.
            try { m.Invoke(b, null); }
            catch (TargetInvocationException e) { Debug.LogError(e.InnerException.ToString()); }
        }

        static void Wake(MonoBehaviour b)
        {
            if (b.destroyed || !b.gameObject.activeInHierarchy) return;
            if (!b.awoken) { b.awoken = true; Send(b, "Awake"); }
            if (b.enabled_ && !b.destroyed && b.gameObject.activeInHierarchy) Send(b, "OnEnable");
        }

        internal static void Awaken(Component c)
        {
            MonoBehaviour b = c as MonoBehaviour;
            if (b == null) return;
            if (loading != null && !b.awoken) loading.Add(b);
            else Wake(b);
        }

        internal static void Awaken(GameObject go)
        {
            if (!go.activeInHierarchy) return;
            foreach (Component c in go.components.ToArray()) Awaken(c);
            foreach (Transform child in go.transform.children.ToArray()) Awaken(child.gameObject);
        }

        // go and the children that follow it went active or inactive in the hierarchy.
        internal static void ActiveChanged(GameObject go, bool active)
        {
            if (go.isAsset) return;
            if (active) { Awaken(go); return; }
            foreach (Component c in go.components.ToArray())
            {
                MonoBehaviour b = c as MonoBehaviour;
                if (b == null || !b.awoken) continue;
                b.coroutines.Clear();
                if (b.enabled_) Send(b, "OnDisable");
            }
            foreach (Transform child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf) ActiveChanged(child.gameObject, false);
        }

        internal static void DestroyNow(Object o)
        {
            if ((object)o == null || o.destroyed) return;
            GameObject go = o as GameObject;
            if (go != null)
            {
                foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
                foreach (Component c in go.components.ToArray()) DestroyComponent(c);
                if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
                go.transform.destroyed = true;
                if (hovered == go) hovered = null;
            }
            else if (o is Component) DestroyComponent((Component)o);
            o.destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c is Transform) return;
            MonoBehaviour b = c as MonoBehaviour;
            if (b != null && b.awoken && !b.destroyed)
            {
                b.coroutines.Clear();
                if (b.enabled_ && b.gameObject.activeInHierarchy) Send(b, "OnDisable");
                Send(b, "OnDestroy");
            }
            c.destroyed = true;
            c.gameObject.components.Remove(c);
        }

        // Pointer events as Unity's event system sends them: the UI handlers of go (or of the nearest
        // parent that has one), and the OnMouse messages of go's behaviours (world sprites).
        public static void Click(GameObject go)
        {
            Hover(go);
            PointerEventData data = Pointer();
            GameObject press = Execute<IPointerDownHandler>(Handler<IPointerDownHandler>(go), h => h.OnPointerDown(data)) ?? Handler<IPointerClickHandler>(go);
            Mouse(go, "OnMouseDown");
            EventSystem system = EventSystem.current;
            if (system != null) system.SetSelectedGameObject(Handler<Selectable>(go));
            Execute<IPointerUpHandler>(press, h => h.OnPointerUp(data));
            if (press != null && press == Handler<IPointerClickHandler>(go))
                Execute<IPointerClickHandler>(press, h => h.OnPointerClick(data));
            Mouse(go, "OnMouseUp");
            Mouse(go, "OnMouseUpAsButton");
        }

        // A null go: the mouse is over no UI or sprite.
        public static void Hover(GameObject go)
        {
            if (hovered == go) return;
            Unhover(hovered);
            hovered = go;
            if (go == null) return;
            PointerEventData data = Pointer();
            // Every ancestor gets OnPointerEnter, and Unhover sends OnPointerExit up the whole
            // chain. Moving from one child to another child of the same parent therefore makes the
            // parent exit and enter again; Unity stops at the shared ancestor and sends it
            // nothing.
            for (Transform t = go.transform; t != null; t = t.parent)
                Execute<IPointerEnterHandler>(t.gameObject, h => h.OnPointerEnter(data));
            Mouse(go, "OnMouseEnter");
        }

        public static void Unhover(GameObject go)
        {
            if (go == null || go != hovered) return;
            hovered = null;
            PointerEventData data = Pointer();
            for (Transform t = go.transform; t != null; t = t.parent)
                Execute<IPointerExitHandler>(t.gameObject, h => h.OnPointerExit(data));
            Mouse(go, "OnMouseExit");
        }

        // The OnMouse messages Unity sends for the left button to the 2D collider under the mouse,
        // whether or not the pointer is over UI.
        static GameObject mouseDownOn;

        /// <summary>
        /// No OnMouseDrag, OnMouseOver, OnMouseEnter or OnMouseExit goes to colliders here, unlike
        /// Unity; OnMouseEnter and OnMouseExit come only from Hover and Unhover.
        /// </summary>
        static void MouseOnColliders()
        {
            if (Input.GetMouseButtonDown(0)) { mouseDownOn = ColliderAtMouse(); Mouse(mouseDownOn, "OnMouseDown"); }
            if (!Input.GetMouseButtonUp(0) || mouseDownOn == null) return;
            Mouse(mouseDownOn, "OnMouseUp");
            if (ColliderAtMouse() == mouseDownOn) Mouse(mouseDownOn, "OnMouseUpAsButton");
            mouseDownOn = null;
        }

        /// <summary>
        /// Only BoxCollider2D counts, as an upright box of box.size centred at position plus
        /// offset. Rotation and scale are ignored, though Unity applies both to colliders, and
        /// where boxes overlap the last live object in the list wins. For example, a mouse at world
        /// (3, 1) and a box of size (2, 2) centred at (2, 1) give |3 - 2| = 1 ≤ 1, so it counts as
        /// a hit.
        /// </summary>
        static GameObject ColliderAtMouse()
        {
            Camera camera = Camera.main;
            if (camera == null) return null;
            Vector3 world = camera.ScreenToWorldPoint(Input.mousePosition);
            GameObject found = null;
            foreach (GameObject go in Live())
            {
                BoxCollider2D box;
                if (!go.activeInHierarchy || !go.transform.TryGetComponent(out box)) continue;
                Vector3 centre = go.transform.position + (Vector3)box.offset;
                if (Mathf.Abs(world.x - centre.x) <= box.size.x / 2f && Mathf.Abs(world.y - centre.y) <= box.size.y / 2f) found = go;
            }
            return found;
        }

        static PointerEventData Pointer()
        {
            return new PointerEventData(EventSystem.current) { position = Input.mousePosition };
        }

        static void Mouse(GameObject go, string message)
        {
            if (go == null || !go.activeInHierarchy) return;
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour && !c.destroyed && ((MonoBehaviour)c).enabled_) Send((MonoBehaviour)c, message);
        }

        static List<T> Handlers<T>(GameObject go)
        {
            var list = new List<T>();
            if (go != null && go.activeInHierarchy)
                foreach (Component c in go.components)
                    if (c is T && !c.destroyed && (!(c is Behaviour) || ((Behaviour)c).enabled_)) list.Add((T)(object)c);
            return list;
        }

        static GameObject Handler<T>(GameObject go)
        {
            for (Transform t = go.transform; t != null; t = t.parent)
                if (Handlers<T>(t.gameObject).Count > 0) return t.gameObject;
            return null;
        }

        static GameObject Execute<T>(GameObject go, Action<T> call)
        {
            if (go == null) return null;
            foreach (T h in Handlers<T>(go))
            {
                try { call(h); }
                catch (Exception e) { Debug.LogError(e.ToString()); }
            }
            return go;
        }
    }
}
