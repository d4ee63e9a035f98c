// Stand-in for Unity's engine, written for this project: shaders, materials, renderers and the
// values they hold. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero => new Vector3(0, 0, 0);

        public static Vector3 one => new Vector3(1, 1, 1);

        /// <summary>
        /// Trailing zeros are dropped here, unlike Unity, which prints a fixed number of decimals.
        /// </summary>
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0}, {1}, {2})", x, y, z);
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color operator *(Color left, Color right) => new Color(left.r * right.r, left.g * right.g, left.b * right.b, left.a * right.a);

        public override bool Equals(object other) => other is Color color && r == color.r && g == color.g && b == color.b && a == color.a;

        public override int GetHashCode() => HashCode.Combine(r, g, b, a);

        /// <summary>
        /// Trailing zeros are dropped, so 0.5 prints as 0.5, unlike Unity's fixed three decimals.
        /// </summary>
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "RGBA({0:0.###}, {1:0.###}, {2:0.###}, {3:0.###})", r, g, b, a);
    }

    public class Shader : Object
    {
        /// <summary>Unity's two built-in shaders, or one whose "Shader" line stands in a .shader file in the output folder.</summary>
        public static Shader Find(string name)
        {
            // Shaders are found as .shader files under the output folder, unlike Unity, which
            // finds shaders compiled into the project or build.
            bool found = name == "Sprites/Default" || name == "UI/Default"
                || Directory.EnumerateFiles(AppContext.BaseDirectory, "*.shader", SearchOption.AllDirectories)
                    .Any(file => File.ReadLines(file).Any(line => line.Trim().StartsWith("Shader \"" + name + "\"")));
            return found ? new Shader { name = name } : null;
        }
    }

    public class Material : Object
    {
        private readonly HashSet<string> m_keywords = new HashSet<string>();
        private readonly Dictionary<string, float> m_floats = new Dictionary<string, float>();
        private readonly Dictionary<string, Color> m_colors = new Dictionary<string, Color>();

        public Material(Shader shader)
        {
            this.shader = shader ?? throw new ArgumentNullException(nameof(shader));
        }

        public Shader shader { get; }

        public void EnableKeyword(string keyword) => m_keywords.Add(keyword);

        public void DisableKeyword(string keyword) => m_keywords.Remove(keyword);

        public bool IsKeywordEnabled(string keyword) => m_keywords.Contains(keyword);

        public void SetFloat(string name, float value) => m_floats[name] = value;

        /// <summary>
        /// An unset property reads as zero here, unlike Unity, which returns the shader's default
        /// value for that property.
        /// </summary>
        public float GetFloat(string name) => m_floats.GetValueOrDefault(name);

        public void SetInt(string name, int value) => SetFloat(name, value);

        public int GetInt(string name) => (int)GetFloat(name);

        public void SetColor(string name, Color value) => m_colors[name] = value;

        public Color GetColor(string name) => m_colors.GetValueOrDefault(name);
    }

    public class Renderer : Component
    {
        public Material sharedMaterial { get; set; }

        public Material material
        {
            // The shared material itself is returned here, unlike Unity's Renderer.material, which
            // first gives the renderer its own copy.
            get => sharedMaterial;
            set => sharedMaterial = value;
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Color color { get; set; } = new Color(1, 1, 1, 1);
    }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    public class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max)
        {
        }
    }

    public class ExecuteInEditMode : Attribute
    {
    }
}

namespace UnityEngine.Rendering
{
    public enum BlendMode
    {
        Zero = 0,
        One = 1,
        SrcAlpha = 5,
        OneMinusSrcAlpha = 10
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : MonoBehaviour
    {
        private static Material s_defaultMaterial;
        private Material m_material;

        public Color color { get; set; } = new Color(1, 1, 1, 1);

        public Material material
        {
            get => m_material ?? defaultMaterial;
            set => m_material = value;
        }

        public Material defaultMaterial => s_defaultMaterial ?? (s_defaultMaterial = new Material(Shader.Find("UI/Default")));
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
    }

    public class RawImage : MaskableGraphic
    {
    }

    public class Text : MaskableGraphic
    {
    }
}
