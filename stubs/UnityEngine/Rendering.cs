// Stand-in for the Unity engine: rendering, audio and physics types. They hold the values set on
// them and draw or play nothing; Physics.Raycast hits nothing.
using System;

namespace UnityEngine
{
    public abstract class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        Material material_;

        public Material material { get { return material_ ?? (material_ = new Material()); } set { material_ = value; } }
        public string sortingLayerName { get; set; } = "Default";
        public int sortingOrder { get; set; }
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = new Color(1f, 1f, 1f, 1f);
    }

    public sealed class MeshRenderer : Renderer { }

    public sealed class MeshFilter : Component
    {
        public Mesh mesh { get; set; }
    }

    public sealed class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public int[] triangles { get; set; } = new int[0];

        public void RecalculateNormals() { }
    }

    public class Material : Object
    {
        public Color color { get; set; } = new Color(1f, 1f, 1f, 1f);
        public Vector2 mainTextureOffset { get; set; }
        public Vector2 mainTextureScale { get; set; } = new Vector2(1f, 1f);

        // Only the main texture is held.
        public void SetTextureOffset(string name, Vector2 offset) { if (name == "_MainTex") mainTextureOffset = offset; }
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public enum TextureFormat { ARGB32 = 5 }

    public sealed class Texture2D : Texture
    {
        Color32[] pixels;

        public Texture2D(int width, int height) { Resize(width, height); }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) { Resize(width, height); }

        void Resize(int w, int h)
        {
            width = w;
            height = h;
            pixels = new Color32[w * h];
        }

        // Takes the size from the PNG header; the pixels stay blank.
        public bool LoadImage(byte[] data)
        {
            // Only the PNG signature is checked, so JPG data gives false here, unlike Unity, which
            // also loads JPG.
            if (data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G') return false;
            Resize(BigEndian(data, 16), BigEndian(data, 20));
            return true;
        }

        static int BigEndian(byte[] d, int i) { return d[i] << 24 | d[i + 1] << 16 | d[i + 2] << 8 | d[i + 3]; }

        public Color32[] GetPixels32() { return (Color32[])pixels.Clone(); }
        public void SetPixels32(Color32[] colors) { pixels = (Color32[])colors.Clone(); }
        public void Apply() { }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        // At Sprite.Create's default of 100 pixels per unit.
        public Bounds bounds { get { return new Bounds { size = new Vector3(rect.width / 100f, rect.height / 100f, 0f) }; } }

        /// <summary>
        /// The pivot is dropped, unlike Unity, which keeps it as the sprite's pivot.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, rect = rect, name = "" };
        }
    }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public sealed class TextMesh : Component
    {
        public string text { get; set; }
    }

    public sealed class Font : Object { }

    public sealed class AudioClip : Object
    {
        // The files are blank placeholders for music and sounds: each counts as a minute long.
        public float length { get { return 60f; } }
    }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public int priority { get; set; } = 128;
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        // Unity 4's name for the 2D/3D blend (spatialBlend later).
        public float panLevel { get; set; } = 1f;
        public bool isPlaying { get; private set; }

        /// <summary>
        /// isPlaying stays true until Pause or Stop, even for a clip that does not loop, whereas in
        /// Unity it turns false when the clip ends.
        /// </summary>
        public void Play() { isPlaying = true; }
        // Stand-in-only: the clip and volume of the last PlayOneShot.
        public AudioClip oneShotClip;
        public float oneShotVolume;

        public void PlayOneShot(AudioClip clip, float volumeScale) { oneShotClip = clip; oneShotVolume = volumeScale; }
        public void Pause() { isPlaying = false; }
        public void Stop() { isPlaying = false; }
    }

    public static class AudioListener
    {
        public static float volume { get; set; } = 1f;
    }

    public sealed class Canvas : Behaviour
    {
        public Camera worldCamera { get; set; }
    }

    public sealed class CanvasGroup : Component
    {
        public float alpha { get; set; } = 1f;
    }

    public struct Ray
    {
        public Vector3 origin, direction;

        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction; }
    }

    public struct RaycastHit
    {
        public Collider collider { get { return null; } }
    }

    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default(RaycastHit);
            return false;
        }
    }

    public abstract class Collider : Component { }

    public sealed class BoxCollider2D : Component
    {
        public Vector2 size { get; set; } = new Vector2(1f, 1f);
        public Vector2 offset { get; set; }
        // Unity 4's name for offset.
        public Vector2 center { get { return offset; } set { offset = value; } }
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
}
