/*
 * Creates one SharedMST on the first read of Instance and returns that same object on every later
 * read, so both default materials are built only once.
 */
using UnityEngine;

namespace Assets.External_Assets.TSFX.core
{
    /// <summary>
    /// The shared default materials, made once on first use.
    /// </summary>
    public class SharedMST
    {
        private static SharedMST m_instance = null;

        public static SharedMST Instance
        {
            get
            {
                if (m_instance == null)
                {
                    m_instance = new SharedMST();
                }
                return m_instance;
            }
        }

        public readonly Material MATERIAL_DEFAULT_SPRITE = new Material(Shader.Find("Sprites/Default"));
        /// <summary>
        /// This material's shader is ts/dynamic/Dynamic, so the only way to tell it from a styled
        /// material is by reference.
        /// </summary>
        public readonly Material MATERIAL_DEFAULT_NORMAL = new DynamicShaderCore().GetMaterial();
    }
}
