using UnityEngine;

namespace Welridor
{
    /// <summary>
    /// Takes a picture of the avatar through its own camera.
    /// </summary>
    public class AvatarScreenshotHelper : MonoBehaviour
    {
        [SerializeField] private Camera m_Camera;

        public Texture2D Get()
        {
            return Render(m_Camera, m_Camera.pixelWidth, m_Camera.pixelHeight);
        }

        /// <summary>
        /// Renders the camera once into a texture of the given size and reads it back.
        /// </summary>
        public static Texture2D Render(Camera camera, int width, int height)
        {
            var renderTexture = new RenderTexture(width, height, 24);

            camera.targetTexture = renderTexture;
            camera.Render();

            var active = RenderTexture.active;
            RenderTexture.active = renderTexture;
            var texture = new Texture2D(width, height, TextureFormat.RGB24, false);
            texture.ReadPixels(new Rect(0, 0, width, height), 0, 0);
            texture.Apply();

            RenderTexture.active = active;
            camera.targetTexture = null;
            Destroy(renderTexture);

            return texture;
        }
    }
}
