// Stand-in for UnityEngine's rendering types (not Unity's code): nothing is drawn; renderers,
// materials, meshes, cameras, lights, canvases and RenderSettings hold state only, so code can
// read back what it set. Gizmos draw nothing. Missing art (a mesh or texture) holds only its name.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object { }

    public class Texture : Object { }
    public class Texture2D : Texture { }
    public class Cubemap : Texture { }
    public class Sprite : Object { }
    public class RenderTexture : Texture { }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1280 until code assigns it, whereas Unity's width is read-only and reports the
        /// real screen.
        /// </summary>
        public static int width = 1280;
    }

    /// <summary>Immediate-mode GUI draws nothing here.</summary>
    public static class GUI
    {
        public static void Box(Rect position, string text) { }
        public static void Label(Rect position, string text) { }
    }

    public class Material : Object
    {
        Dictionary<string, Color> _colors = new Dictionary<string, Color>();
        Dictionary<string, Texture> _textures = new Dictionary<string, Texture>();
        public Shader shader;

        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            _colors = new Dictionary<string, Color>(source._colors);
            _textures = new Dictionary<string, Texture>(source._textures);
        }

        public void SetColor(string name, Color value) { _colors[name] = value; }
        public void SetTexture(string name, Texture value) { _textures[name] = value; }
        protected override Object CloneObject() { return new Material(this); }
    }

    public class Mesh : Object
    {
        public Bounds bounds;
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
    }

    public class Renderer : Component
    {
        public int sortingOrder;
        public int lightmapIndex = -1;
        public Vector4 lightmapScaleOffset = new Vector4(1, 1, 0, 0);
        public Material[] sharedMaterials = new Material[0];

        /// <summary>A copy of the array, as in Unity; assign the array to change it.</summary>
        public Material[] materials
        {
            // Only the array is copied and its materials stay the shared ones, whereas Unity's
            // getter hands back per-renderer instances.
            get { return (Material[])sharedMaterials.Clone(); }
            set { sharedMaterials = (Material[])value.Clone(); }
        }
        public Material material
        {
            // Returns the shared first material, whereas Unity's material getter instantiates a
            // copy for this renderer.
            get { return sharedMaterials.Length > 0 ? sharedMaterials[0] : null; }
            set { if (sharedMaterials.Length == 0) sharedMaterials = new Material[1]; sharedMaterials[0] = value; }
        }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer { }

    public class TrailRenderer : Renderer { }

    public class ParticleSystemRenderer : Renderer { }


    public class Camera : Behaviour
    {
        public RenderTexture targetTexture;
    }

    public class Light : Behaviour
    {
        public Color color = Color.white;
    }

    /// <summary>
    /// Only one of Unity's fog modes is declared here; Unity also has Linear and Exponential.
    /// </summary>
    public enum FogMode { ExponentialSquared = 3 }

    public static class RenderSettings
    {
        public static Color ambientEquatorColor, ambientGroundColor, ambientLight, ambientSkyColor, fogColor;
        public static float ambientIntensity = 1f, flareFadeSpeed = 3f, flareStrength = 1f, fogDensity = 0.01f;
        public static float fogEndDistance = 300f, fogStartDistance, haloStrength = 0.5f, reflectionIntensity = 1f;
        public static Rendering.AmbientMode ambientMode;
        public static Rendering.SphericalHarmonicsL2 ambientProbe;
        public static Cubemap customReflection;
        public static Rendering.DefaultReflectionMode defaultReflectionMode;
        public static int defaultReflectionResolution = 128, reflectionBounces = 1;
        public static bool fog;
        public static FogMode fogMode = FogMode.ExponentialSquared;
        public static Material skybox;
    }

    public static class Gizmos
    {
        public static Color color;
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }
}

namespace UnityEngine.Rendering
{
    public enum AmbientMode { }
    public enum DefaultReflectionMode { }

    public struct SphericalHarmonicsL2 { }
}

namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        public bool overrideSorting;
        public int sortingOrder;
    }
}
