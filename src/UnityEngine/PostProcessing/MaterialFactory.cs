/*
 * Caches one material per shader name, so repeated Get calls with the same name return the same
 * instance. Dispose destroys every cached material through GraphicsUtils.Destroy and empties the
 * cache, and later Get calls build fresh ones.
 */
using System;
using System.Collections.Generic;

namespace UnityEngine.PostProcessing
{
    public sealed class MaterialFactory : IDisposable
    {
        Dictionary<string, Material> m_Materials;

        public MaterialFactory()
        {
            m_Materials = new Dictionary<string, Material>();
        }

        public Material Get(string shaderName)
        {
            Material material;

            // Only a cache miss looks up the shader. An unknown name throws ArgumentException and
            // nothing is cached for it.
            if (!m_Materials.TryGetValue(shaderName, out material))
            {
                var shader = Shader.Find(shaderName);

                if (shader == null)
                    throw new ArgumentException(string.Format("Shader not found ({0})", shaderName));

                material = new Material(shader)
                {
                    name = string.Format("PostFX - {0}", shaderName.Substring(shaderName.LastIndexOf("/") + 1)),
                    hideFlags = HideFlags.DontSave
                };

                m_Materials.Add(shaderName, material);
            }

            return material;
        }

        public void Dispose()
        {
            var enumerator = m_Materials.GetEnumerator();

            while (enumerator.MoveNext())
            {
                var kvp = enumerator.Current;
                GraphicsUtils.Destroy(kvp.Value);
            }

            m_Materials.Clear();
        }
    }
}
