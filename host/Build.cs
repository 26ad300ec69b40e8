// Plain helpers that build in code what Unity's scene and prefab files hold: objects, components, inspector values
// and buttons wired to the game's handler methods.
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace ArmorBlitz.Host
{
    public static class Build
    {
        static readonly List<GameObject> s_Roots = new List<GameObject>();

        // A root object of the scene being built. It stays inactive until Wake, so that, as when Unity loads a scene,
        // Awake and OnEnable run only once every object and inspector value is in place.
        public static GameObject Root(string name)
        {
            GameObject go = new GameObject(name, typeof(RectTransform));
            go.SetActive(false);
            s_Roots.Add(go);
            return go;
        }

        // Activates the roots made since the last Wake, in order.
        public static void Wake()
        {
            GameObject[] roots = s_Roots.ToArray();
            s_Roots.Clear();
            foreach (GameObject root in roots)
                root.SetActive(true);
        }

        // A child object (with a RectTransform, as UI objects have); inactive when active is false.
        public static GameObject Node(GameObject parent, string name, bool active = true)
        {
            GameObject go = new GameObject(name, typeof(RectTransform));
            if (parent != null)
                go.transform.SetParent(parent.transform, false);
            if (!active)
                go.SetActive(false);
            return go;
        }

        // A child object holding one component.
        public static T Add<T>(GameObject parent, string name, bool active = true) where T : Component
        {
            return Node(parent, name, active).AddComponent<T>();
        }

        public static Text Text(GameObject parent, string name, string text = "")
        {
            Text t = Add<Text>(parent, name);
            t.text = text;
            return t;
        }

        public static TextMeshProUGUI Tmp(GameObject parent, string name, string text = "")
        {
            TextMeshProUGUI t = Add<TextMeshProUGUI>(parent, name);
            t.text = text;
            return t;
        }

        public static Image Image(GameObject parent, string name, Sprite sprite = null, bool active = true)
        {
            Image image = Add<Image>(parent, name, active);
            image.sprite = sprite;
            return image;
        }

        // A button with a text label (its first child), its onClick calling the handlers in order.
        public static Button Button(GameObject parent, string name, string label, params UnityAction[] onClick)
        {
            return Button<Button>(parent, name, label, onClick);
        }

        // A button whose click calls target.method, as wired in the inspector: kept by a copy (InspectorClick).
        public static Button Call(GameObject parent, string name, string label, Object target, string method)
        {
            Button button = Button(parent, name, label);
            InspectorClick.Wire(button, target, method);
            return button;
        }

        // The same for a button class of the game (e.g. one that overrides OnPointerUp); its label is a TMP text.
        public static T Button<T>(GameObject parent, string name, string label, params UnityAction[] onClick) where T : Button
        {
            GameObject go = Node(parent, name);
            if (label != null)
                Tmp(go, "Label", label);
            T button = go.AddComponent<T>();
            foreach (UnityAction call in onClick)
                button.onClick.AddListener(call);
            return button;
        }

        // A button-less inspector call: switches an object on or off (Unity's GameObject.SetActive in a UnityEvent).
        public static UnityAction SetActive(GameObject target, bool value)
        {
            return () => target.SetActive(value);
        }

        // Blank art for a missing sprite.
        public static Sprite Sprite(string name)
        {
            return new Sprite { name = name };
        }

        public static Sprite[] Sprites(string name, int count)
        {
            Sprite[] sprites = new Sprite[count];
            for (int i = 0; i < count; i++)
                sprites[i] = Sprite(name + i);
            return sprites;
        }
    }
}
