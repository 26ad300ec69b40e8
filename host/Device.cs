// The device: the phone's touch screen and display. It prints what the screen shows and turns typed commands into
// touches, drags and keys for the game, running frames in between so the game settles.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace ArmorBlitz.Host
{
    public static class Device
    {
        // frames run after each command; the game counts as settled after this many frames with no request to the
        // game server in flight (frames keep running, in real time, while one is)
        public const int SettleFrames = 10;
        public const int SettleTimeoutMs = 30000;
        const int DragSteps = 10;

        static readonly Queue<Action> s_Queued = new Queue<Action>();
        static bool s_Hooked;

        // set by the game's quit button (Application.Quit in Unity) and by the `quit` command
        public static bool QuitRequested { get; private set; }

        public static void Quit() => QuitRequested = true;

        // the game is waiting on the game server: its own operations (login, save, friends, leaderboard) or a channel's request
        public static bool Busy => WCFServerConnection.RequestInFlight
            || (MainNetworkManager.networkManager != null && MainNetworkManager.networkManager.CheckActiveRequest());

        public static void Reset()
        {
            QuitRequested = false;
            s_Queued.Clear();
        }

        // runs frames until the game has settled
        public static void Settle()
        {
            int idle = 0;
            DateTime giveUp = DateTime.UtcNow.AddMilliseconds(SettleTimeoutMs);
            while (idle < SettleFrames && DateTime.UtcNow < giveUp)
            {
                Engine.RunFrame();
                if (Busy)
                {
                    idle = 0;
                    Thread.Sleep((int)(Engine.Step * 1000f)); // game time keeps to real time while the server answers
                }
                else
                {
                    idle++;
                }
            }
        }

        // ---- show ----

        // Each active element with a text or a button, by its path: `PATH "text"`, `PATH [button] "label"`
        // (a button's label is its first child's text) or `PATH [button, not interactable]`.
        public static string Show()
        {
            StringBuilder screen = new StringBuilder();
            foreach (GameObject root in Engine.Roots)
                if (root.activeSelf)
                    ShowElement(root, root.name, screen, false);
            return screen.ToString();
        }

        static void ShowElement(GameObject go, string path, StringBuilder screen, bool isLabel)
        {
            Selectable selectable = go.GetComponent<Selectable>();
            string text = isLabel ? null : TextOf(go);
            GameObject label = null;

            if (selectable != null && selectable.enabled)
            {
                screen.Append(path).Append(selectable.IsInteractable() ? "  [button]" : "  [button, not interactable]");
                if (text == null && go.transform.childCount > 0)
                {
                    label = go.transform.GetChild(0).gameObject;
                    text = label.activeSelf ? TextOf(label) : null;
                    if (text == null)
                        label = null;
                }
                if (text != null)
                    screen.Append("  ").Append(Quote(text));
                screen.AppendLine();
            }
            else if (text != null)
            {
                screen.Append(path).Append("  ").Append(Quote(text)).AppendLine();
            }

            foreach (Transform child in go.transform)
            {
                GameObject c = child.gameObject;
                if (c.activeSelf)
                    ShowElement(c, path + "/" + c.name, screen, c == label);
            }
        }

        // the text an element shows, or null when it shows none
        static string TextOf(GameObject go)
        {
            foreach (Text t in go.GetComponents<Text>())
                if (t.enabled && !string.IsNullOrEmpty(t.text))
                    return t.text;
            foreach (TMP_Text t in go.GetComponents<TMP_Text>())
                if (t.enabled && !string.IsNullOrEmpty(t.text))
                    return t.text;
            return null;
        }

        static string Quote(string text) => "\"" + text.Replace("\r", "").Replace("\n", "\\n") + "\"";

        // ---- finding elements ----

        // The active object at that name path from a root ("Canvas/Overworld/Menu/SettingsButton"), or null.
        public static GameObject Find(string path)
        {
            string[] names = path.Trim().Trim('/').Split('/');
            foreach (GameObject root in Engine.Roots)
            {
                if (root.name != names[0] || !root.activeSelf)
                    continue;
                GameObject found = FindBelow(root, names, 1);
                if (found != null)
                    return found;
            }
            return null;
        }

        static GameObject FindBelow(GameObject go, string[] names, int index)
        {
            if (index == names.Length)
                return go;
            foreach (Transform child in go.transform)
            {
                if (child.name != names[index] || !child.gameObject.activeSelf)
                    continue;
                GameObject found = FindBelow(child.gameObject, names, index + 1);
                if (found != null)
                    return found;
            }
            return null;
        }

        // ---- touches ----

        // Presses the element: pointer down in one frame, pointer up and click in the next, sent (as Unity's event
        // system does) to the element or, when it has no pointer handler, to its nearest parent that has one.
        public static void Tap(string path)
        {
            GameObject target = Require(path);
            GameObject handler = HandlerOf(target);
            Vector3 at = ScreenPoint(target);
            PointerEventData data = new PointerEventData(EventSystem.current) { position = at, pressPosition = at, pointerDrag = null };

            InFrame(() =>
            {
                Input.SetMouse(at, true, false, true);
                Send<IPointerDownHandler>(handler, h => h.OnPointerDown(data));
            });
            InFrame(() =>
            {
                Input.SetMouse(at, false, true, false);
                Send<IPointerUpHandler>(handler, h => h.OnPointerUp(data));
                Send<IPointerClickHandler>(handler, h => h.OnPointerClick(data));
            });
            Settle();
        }

        // Drags the element to the screen point (x, y) over a few frames: pointer down and begin drag, drag steps,
        // then end drag and pointer up; the mouse position follows (Input.mousePosition).
        public static void Drag(string path, float x, float y)
        {
            GameObject target = Require(path);
            Vector3 from = ScreenPoint(target);
            Vector3 to = new Vector3(x, y, 0f);
            PointerEventData data = new PointerEventData(EventSystem.current) { position = from, pressPosition = from, pointerDrag = target };

            InFrame(() =>
            {
                Input.SetMouse(from, true, false, true);
                Send<IPointerDownHandler>(target, h => h.OnPointerDown(data));
                Send<IBeginDragHandler>(target, h => h.OnBeginDrag(data));
            });
            for (int i = 1; i <= DragSteps; i++)
            {
                Vector3 at = Vector3.Lerp(from, to, (float)i / DragSteps);
                InFrame(() =>
                {
                    data.delta = new Vector2(at.x - data.position.x, at.y - data.position.y);
                    data.position = at;
                    Input.SetMouse(at, false, false, true);
                    Send<IDragHandler>(target, h => h.OnDrag(data));
                });
            }
            InFrame(() =>
            {
                data.delta = Vector2.zero;
                Input.SetMouse(to, false, true, false);
                Send<IEndDragHandler>(target, h => h.OnEndDrag(data));
                Send<IPointerUpHandler>(target, h => h.OnPointerUp(data));
            });
            Settle();
        }

        // The key goes down for one frame, then up.
        public static void Key(string name)
        {
            if (!Enum.TryParse(name, true, out KeyCode key))
                throw new ArgumentException("no such key: " + name);
            Input.SetKeyDown(key);
            Engine.RunFrame();
            Input.SetKey(key, false);
            Settle();
        }

        // Runs that much game time.
        public static void Wait(float seconds)
        {
            Engine.RunSeconds(seconds);
            Settle();
        }

        static GameObject Require(string path)
        {
            GameObject go = Find(path);
            if (go == null)
                throw new ArgumentException("nothing active at " + path);
            return go;
        }

        static GameObject HandlerOf(GameObject go)
        {
            for (Transform t = go.transform; t != null; t = t.parent)
                if (t.GetComponent<IPointerClickHandler>() != null || t.GetComponent<IPointerUpHandler>() != null
                    || t.GetComponent<IPointerDownHandler>() != null)
                    return t.gameObject;
            return go;
        }

        // UI elements sit in screen space: their position is their screen point
        static Vector3 ScreenPoint(GameObject go) => new Vector3(go.transform.position.x, go.transform.position.y, 0f);

        static void Send<T>(GameObject go, Action<T> call) where T : class, IEventSystemHandler
        {
            if (!go.activeInHierarchy)
                return;
            foreach (Component c in go.GetComponents<Component>())
                if (c is T handler && (!(c is Behaviour b) || b.enabled))
                    call(handler);
        }

        // Runs the action at the start of the next frame (where Unity's event system sends its events), then the
        // frame; an exception thrown by the game is printed, and the frame goes on.
        static void InFrame(Action action)
        {
            if (!s_Hooked)
            {
                Engine.BeforeUpdate += RunQueued;
                s_Hooked = true;
            }
            s_Queued.Enqueue(action);
            Engine.RunFrame();
        }

        static void RunQueued()
        {
            while (s_Queued.Count > 0)
            {
                Action action = s_Queued.Dequeue();
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Console.Out.WriteLine("error: " + e.GetType().Name + ": " + e.Message);
                    Debug.Log(e.ToString());
                }
            }
        }
    }
}
