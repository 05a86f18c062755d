using UnityEngine;

namespace Welridor
{
    /// <summary>
    /// Takes a picture of the avatar through its own camera.
    /// </summary>
    public class AvatarScreenshotHelper : MonoBehaviour
    {
        [SerializeField] private Camera m_Camera;

        /// <summary>
        /// Renders the camera once into a texture of the camera's size and reads it back.
        /// </summary>
        public Texture2D Get()
        {
            int width = m_Camera.pixelWidth;
            int height = m_Camera.pixelHeight;
            var renderTexture = new RenderTexture(width, height, 24);

            m_Camera.targetTexture = renderTexture;
            m_Camera.Render();

            var active = RenderTexture.active;
            RenderTexture.active = renderTexture;
            var texture = new Texture2D(width, height, TextureFormat.RGB24, false);
            texture.ReadPixels(new Rect(0, 0, width, height), 0, 0);
            texture.Apply();

            RenderTexture.active = active;
            m_Camera.targetTexture = null;
            Destroy(renderTexture);

            return texture;
        }
    }
}
