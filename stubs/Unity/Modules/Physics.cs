// Part of the Unity engine stand-in: colliders, collisions, raycasts and layers (values now; contacts and hits come later).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        bool m_Enabled = true;
        bool m_IsTrigger;

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public bool isTrigger { get => m_IsTrigger; set => m_IsTrigger = value; }

        // world-space box around the collider; rotation and scale are not applied yet
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
    }

    public class BoxCollider : Collider
    {
        Vector3 m_Center;
        Vector3 m_Size = Vector3.one;

        public Vector3 center { get => m_Center; set => m_Center = value; }
        public Vector3 size { get => m_Size; set => m_Size = value; }
        public override Bounds bounds => new Bounds(transform.position + m_Center, m_Size);
    }

    public class SphereCollider : Collider
    {
        Vector3 m_Center;
        float m_Radius = 0.5f;

        public Vector3 center { get => m_Center; set => m_Center = value; }
        public float radius { get => m_Radius; set => m_Radius = value; }
        public override Bounds bounds => new Bounds(transform.position + m_Center, Vector3.one * (2f * m_Radius));
    }

    // an upright capsule
    public class CharacterController : Collider
    {
        Vector3 m_Center;
        float m_Radius = 0.5f;
        float m_Height = 2f;

        public Vector3 center { get => m_Center; set => m_Center = value; }
        public float radius { get => m_Radius; set => m_Radius = value; }
        public float height { get => m_Height; set => m_Height = value; }
        public override Bounds bounds
            => new Bounds(transform.position + m_Center, new Vector3(2f * m_Radius, Math.Max(m_Height, 2f * m_Radius), 2f * m_Radius));
    }

    // the game only requires one (AOEStatModifier); bodies are not simulated
    public class Rigidbody : Component { }

    public class Collider2D : Behaviour
    {
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
    }

    public class BoxCollider2D : Collider2D
    {
        Vector2 m_Offset;
        Vector2 m_Size = Vector2.one;

        public Vector2 offset { get => m_Offset; set => m_Offset = value; }
        public Vector2 size { get => m_Size; set => m_Size = value; }
        public override Bounds bounds => new Bounds(transform.position + (Vector3)m_Offset, m_Size);
    }

    public struct ContactPoint
    {
        public ContactPoint(Vector3 point, Collider thisCollider, Collider otherCollider)
        {
            this.point = point; this.thisCollider = thisCollider; this.otherCollider = otherCollider;
        }

        public Vector3 point { get; }
        public Collider thisCollider { get; }
        public Collider otherCollider { get; }
    }

    // what the MonoBehaviours of one object get about the other: collider, gameObject and transform are the other's
    public class Collision
    {
        readonly ContactPoint[] m_Contacts;

        public Collision(Collider collider, ContactPoint[] contacts)
        {
            this.collider = collider;
            m_Contacts = contacts ?? Array.Empty<ContactPoint>();
        }

        public Collider collider { get; }
        public GameObject gameObject => collider != null ? collider.gameObject : null;
        public Transform transform => collider != null ? collider.transform : null;
        public ContactPoint[] contacts => (ContactPoint[])m_Contacts.Clone();
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; set; }
        public Transform transform => collider != null ? collider.transform : null;
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2); // everything but "Ignore Raycast"

        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
            => Raycast(ray, out hitInfo, float.PositiveInfinity, DefaultRaycastLayers);

        // not simulated yet: nothing is hit
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            return false;
        }
    }

    public struct LayerMask
    {
        // Unity's built-in layers, then the ones the game's code names, from the first user layer (8)
        static readonly Dictionary<string, int> s_Layers = new Dictionary<string, int>
        {
            { "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 },
            { "Ground", 8 }, { "DropZone", 9 }, { "COMBAT_UI2", 10 },
        };

        public int value;

        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };

        // -1 for a name that is not a layer
        public static int NameToLayer(string layerName)
            => layerName != null && s_Layers.TryGetValue(layerName, out int layer) ? layer : -1;
    }
}
