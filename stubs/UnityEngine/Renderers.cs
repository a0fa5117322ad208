// Stand-in for Unity's engine (headless): Renderer, SpriteRenderer, Sprite, Material, ParticleSystem (blank art).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material m_SharedMaterial;
        [NonSerialized] Material m_Instance;

        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";

        /// <summary>The renderer's own copy of its material, made on first access.</summary>
        public Material material
        {
            get
            {
                if (m_Instance == null)
                {
                    m_Instance = m_SharedMaterial != null ? new Material(m_SharedMaterial) : new Material();
                    m_SharedMaterial = m_Instance;
                }
                return m_Instance;
            }
            set { m_Instance = value; m_SharedMaterial = value; }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
    }

    /// <summary>A blank sprite: a name, a rectangle in pixels and a pivot.</summary>
    public sealed class Sprite : Object
    {
        Sprite() : this("Sprite") { }

        public Sprite(string name) : this(name, new Rect(0f, 0f, 100f, 100f), new Vector2(50f, 50f), 100f) { }

        public Sprite(string name, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            this.name = name;
            this.rect = rect;
            this.pivot = pivot;
            this.pixelsPerUnit = pixelsPerUnit;
        }

        public Rect rect { get; private set; }
        /// <summary>In pixels from the rect's bottom-left corner.</summary>
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; }

        /// <summary>Size in world units, centred according to the pivot.</summary>
        public Bounds bounds
        {
            get
            {
                var size = new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f);
                var center = new Vector3((rect.width / 2f - pivot.x) / pixelsPerUnit, (rect.height / 2f - pivot.y) / pixelsPerUnit, 0f);
                return new Bounds(center, size);
            }
        }
    }

    public class Material : Object
    {
        [NonSerialized] readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();

        public Material() { }

        /// <summary>
        /// Copies only the name, the colour and the floats set through SetFloat, whereas Unity's
        /// copy constructor takes over the source's shader and every property.
        /// </summary>
        public Material(Material source)
        {
            name = source.name;
            color = source.color;
            foreach (var kv in source.m_Floats) m_Floats[kv.Key] = kv.Value;
        }

        public Color color { get; set; } = Color.white;

        public void SetFloat(string propertyName, float value) => m_Floats[propertyName] = value;
    }

    /// <summary>A particle system that draws nothing: Play and Stop change nothing; main keeps its duration and loop settings.</summary>
    public sealed class ParticleSystem : Component
    {
        float m_Duration = 5f;
        bool m_Loop;

        public struct MainModule
        {
            readonly ParticleSystem m_System;
            internal MainModule(ParticleSystem system) { m_System = system; }
            public float duration { get => m_System.m_Duration; set => m_System.m_Duration = value; }
            public bool loop { get => m_System.m_Loop; set => m_System.m_Loop = value; }
        }

        public MainModule main => new MainModule(this);

        public void Play() => Play(true);

        /// <summary>
        /// Empty in this stub, whereas Unity starts emitting particles, in child systems too when
        /// withChildren is true.
        /// </summary>
        public void Play(bool withChildren) { }

        public void Stop() => Stop(true);

        /// <summary>
        /// Empty in this stub, whereas Unity stops emission, in child systems too when withChildren
        /// is true.
        /// </summary>
        public void Stop(bool withChildren) { }
    }
}
