/*
 * Gives one UI Image its own copy of its material, made on first use, so texture and colour
 * changes here leave other images that share the original untouched.
 */
using UnityEngine;
using UnityEngine.UI;
namespace Welridor.Clothes
{
    public class DecalImage : MonoBehaviour
    {
        [SerializeField]
        private Image m_Image;
        private Material m_Material;

        public void InitMat()
        {
            // This guard stops later setters from cloning again and losing the first copy's
            // settings.
            if (m_Material != null)
                return;

            m_Material = Instantiate(m_Image.material);
            m_Image.material = m_Material;
        }

        public void SetPrimary(Texture primary)
        {
            InitMat();

            // These property names must exist in the material's shader for the values to show.
            m_Material.SetTexture("_MainTexture", primary);
        }

        public void SetSecondary(Texture secondary)
        {
            InitMat();

            m_Material.SetTexture("_Secondary_Tex", secondary);
        }

        public void SetColor(Color color)
        {
            InitMat();

            m_Material.SetColor("_Color", color);
        }

        // The copy is a runtime object, so it is released with this one.
        private void OnDestroy()
        {
            if (m_Material != null)
                Destroy(m_Material);
        }
    }
}
