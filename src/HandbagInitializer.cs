/*
 * Gives the first Renderer found on this object or its children a fresh set of Standard-shader
 * materials, one per existing slot. Slot i takes its colour, metallic and smoothness values and a
 * tiled albedo texture from entries[i]. Slots past the end of entries keep an unmodified Standard
 * clone.
 */
using System.Collections.Generic;
using UnityEngine;

public class HandbagInitializer : MonoBehaviour
{
    public List<HandbagMaterialEntry> entries;
    private Renderer m_Renderer;

    [System.Serializable]
    public class HandbagMaterialEntry
    {
        public Color color;
        public float mattalic;
        public float smoothness;
        public Texture2D albedoTexture;
        public Vector2 albedoTiling;
    }

    public void Start()
    {
        // A template only. Each slot gets its own Instantiate copy, so editing one slot leaves the
        // others alone.
        var material = new Material(Shader.Find("Standard"));

        m_Renderer = this.GetComponentInChildren<Renderer>();

        var instance_materials = new Material[m_Renderer.materials.Length];

        for (int i = 0; i < instance_materials.Length; i++)
            instance_materials[i] = Instantiate(material);

        for (int i = 0; i < entries.Count; i++)
        {
            var entry = entries[i];
            instance_materials[i].color = entry.color;
            // Hex RGB without alpha, so pure red names the material FF0000.
            instance_materials[i].name = ColorUtility.ToHtmlStringRGB(entry.color);
            instance_materials[i].EnableKeyword("_Metallic");
            instance_materials[i].SetFloat("_Metallic", entry.mattalic);
            instance_materials[i].EnableKeyword("_Glossiness");
            instance_materials[i].SetFloat("_Glossiness", entry.smoothness);
            instance_materials[i].mainTexture = entry.albedoTexture;
            instance_materials[i].mainTextureScale = entry.albedoTiling;
        }
        m_Renderer.materials = instance_materials;
    }
}
