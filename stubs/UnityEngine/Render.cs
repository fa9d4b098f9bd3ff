// Stand-in for the Unity engine (UnityEngine): GUI, textures, sprites, the camera and particles. Nothing
// is drawn: the GUI calls of a frame are recorded, and the start prints them with the sprites.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class GUI
    {
        internal static List<string> records = new List<string>();
        public static GUISkin skin;
        public static Color color = Color.white;

        public static void Box(Rect position, string text, GUIStyle style)
        {
            records.Add("box \"" + text.Replace("\n", "\\n") + "\" " + (style.normal.textColor * color));
        }

        public static void DrawTexture(Rect position, Texture image)
        {
            records.Add("texture " + position + " " + color);
        }
    }

    public class GUISkin : Object { }

    public class GUIStyleState
    {
        public Color textColor;
    }

    public class GUIStyle
    {
        public int fontSize;
        public TextAnchor alignment;
        public GUIStyleState normal = new GUIStyleState();
    }

    /// <summary>
    /// Only three of Unity's nine text anchors exist here.
    /// </summary>
    public enum TextAnchor { UpperRight, MiddleCenter, MiddleRight }

    public class Texture : Object { }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { }

        /// <summary>
        /// Pixels set here are dropped, while Unity stores them and shows them after Apply.
        /// </summary>
        public void SetPixel(int x, int y, Color color) { }

        public void Apply() { }
    }

    public class Sprite : Object { }

    public class Renderer : Component
    {
        public bool enabled = true;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5;

        public static Camera main
        {
            get
            {
                GameObject go = GameObject.FindWithTag("MainCamera");
                return go == null ? null : go.GetComponent<Camera>();
            }
        }
    }

    public class ParticleSystem : Component
    {
        public float emissionRate;
        public ColorOverLifetimeModule colorOverLifetime = new ColorOverLifetimeModule();

        public class ColorOverLifetimeModule
        {
            public bool enabled;
            public Gradient color;
        }
    }

    public class Gradient
    {
        public GradientColorKey[] colorKeys;
        public GradientAlphaKey[] alphaKeys;

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            this.colorKeys = colorKeys;
            this.alphaKeys = alphaKeys;
        }
    }

    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color color, float time)
        {
            this.color = color;
            this.time = time;
        }
    }

    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;

        public GradientAlphaKey(float alpha, float time)
        {
            this.alpha = alpha;
            this.time = time;
        }
    }
}
