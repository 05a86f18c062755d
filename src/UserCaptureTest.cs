/*
 * Test harness that captures a photo with the point-and-click camera, writes the rotated image to
 * the persistent data path and uploads it, then saves or logs what the server returns.
 */
using Welridor;
using Welridor.UserCapture;
using System.IO;
using UnityEngine;

public class UserCaptureTest : MonoBehaviour
{
    public PointAndClickCamera cam;
    public Texture2D frontTex;

    public void UploadSelfie()
    {
        cam.Launch(tex =>
        {
            if (tex == null) return;

            // RotateAntiClockWise is applied separately for the saved JPG and for the upload, so
            // each one gets its own rotated copy of the captured texture.
            File.WriteAllBytes(Application.persistentDataPath.AppendPath("test-selfie.jpg"), tex.RotateAntiClockWise().EncodeToJPG());

            UserCaptureUtility.UploadSelfie(tex.RotateAntiClockWise(), (success, headMeshString, headTex) =>
            {
                //Handle head mesh string:
                //***********************

                if (!headMeshString.IsNullOrEmpty())
                {
                    File.WriteAllText(Application.persistentDataPath.AppendPath("test-head-mesh.obj"), headMeshString);
                }

                if (headTex != null)
                {
                    File.WriteAllBytes(Application.persistentDataPath.AppendPath("test-head-tex.png"), headTex.EncodeToPNG());
                }
            });

        });

        cam.OpenFront();
    }

    public void UploadFront()
    {
        cam.Launch(tex =>
        {
            if (tex == null) return;

            tex = tex.RotateClockWise();

            File.WriteAllBytes(Application.persistentDataPath.AppendPath("test-front.jpg"), tex.EncodeToJPG());

            UserCaptureUtility.UploadFront(tex, (success, result) =>
            {
                // Logs whether the response text is non-empty, not the success flag.
                Debug.Log("Upload selfie success: " + !result.IsNullOrEmpty());
                Debug.Log(result);
            });
        });

        // Falls back to the front camera when OpenBack returns false.
        if (!cam.OpenBack())
        {
            cam.OpenFront();
        }
    }
}
