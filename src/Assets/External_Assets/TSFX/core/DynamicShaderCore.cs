using UnityEngine;
using UnityEngine.Rendering;

namespace Assets.External_Assets.TSFX.core
{
    /// <summary>
    /// One material on the shader "ts/dynamic/Dynamic"; each setter writes its value into it. A new
    /// core blends normally.
    /// </summary>
    public class DynamicShaderCore
    {
        private readonly Material m_material;
        private Color? m_color = null;

        public DynamicShaderCore()
        {
            m_material = new Material(Shader.Find("ts/dynamic/Dynamic"));
            SetBlendMode(1);
        }

        /// <summary>
        /// 0 None, 1 Normal, 2 Add.
        /// </summary>
        public void SetBlendMode(int type)
        {
            m_material.SetInt("_SrcBlend", (int)(type == 0 ? BlendMode.One : BlendMode.SrcAlpha));
            m_material.SetInt("_DstBlend", (int)(type == 0 ? BlendMode.Zero : type == 1 ? BlendMode.OneMinusSrcAlpha : BlendMode.One));
        }

        public void SetGrey(float grey)
        {
            m_material.SetFloat("_Grey", grey);
            SetKeyword("GREY", grey != 0);
        }

        public void SetBrightness(float brightness)
        {
            m_material.SetFloat("_Brightness", brightness);
        }

        public void SetContrast(float contrast)
        {
            m_material.SetFloat("_Contrast", contrast);
        }

        public void SetMask(bool mask)
        {
            SetKeyword("MASK", mask);
        }

        /// <summary>
        /// The colour is written only when it differs from the last one written, or when forced.
        /// </summary>
        public void SetColor(Color color, bool force)
        {
            if (force || color.Equals(m_color) == false)
            {
                m_material.SetColor("_Color", color);
                m_color = color;
            }
        }

        /// <summary>
        /// With it the shader tints with the material's _Color alone instead of the vertex colour.
        /// </summary>
        public void SetOnlyDynamicShaderVertex(bool onlyDynamic)
        {
            SetKeyword("ONLY_DYNAMIC_VERTEX", onlyDynamic);
        }

        public Material GetMaterial()
        {
            return m_material;
        }

        private void SetKeyword(string keyword, bool enabled)
        {
            if (enabled)
            {
                m_material.EnableKeyword(keyword);
            }
            else
            {
                m_material.DisableKeyword(keyword);
            }
        }
    }
}
