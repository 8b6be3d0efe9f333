// Renderer stand-in: cameras, cubemaps, render settings, renderers, materials, animators and particles keep their values.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum CubemapFace { PositiveX }

    public class Cubemap : Object
    {
        internal Color painted;
        /// <summary>
        /// This stub ignores the face and the coordinates and returns the one painted colour, where
        /// Unity reads the given pixel.
        /// </summary>
        public Color GetPixel(CubemapFace face, int x, int y) => painted;
    }

    public class Camera : Component
    {
        public Color backgroundColor;

        /// <summary>
        /// This stub paints the background colour instead of rendering the scene, as Unity does,
        /// and always returns true.
        /// </summary>
        public bool RenderToCubemap(Cubemap cubemap)
        {
            cubemap.painted = backgroundColor;
            return true;
        }
    }

    public static class RenderSettings
    {
        public static Color ambientSkyColor;
        public static Color fogColor;
    }

    public class SpriteRenderer : Component
    {
        public Color color;
    }

    public class MeshRenderer : Component
    {
        public Material sharedMaterial;
    }

    public class Material : Object
    {
        Dictionary<string, Color> colors = new Dictionary<string, Color>();
        public void SetColor(string name, Color value) => colors[name] = value;
        public Color GetColor(string name) => colors.GetValueOrDefault(name);
    }

    public class Animator : Component
    {
        Dictionary<string, object> values = new Dictionary<string, object>();
        public void SetBool(string name, bool value) => values[name] = value;
        public void SetInteger(string name, int value) => values[name] = value;
        public void SetFloat(string name, float value) => values[name] = value;
        public bool GetBool(string name) => (bool)values.GetValueOrDefault(name, false);
        public int GetInteger(string name) => (int)values.GetValueOrDefault(name, 0);
        public float GetFloat(string name) => (float)values.GetValueOrDefault(name, 0f);
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }
}
