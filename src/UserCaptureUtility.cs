/*
 * Wraps UserCaptureAPI uploads so that each one ends in a single callback with a success flag and
 * the parsed results. The selfie upload chains two requests: the image upload returns the head
 * mesh text, then a second request fetches the head texture. Its callback fires once, with all
 * three values or with false and nulls.
 */
using Welridor;
using Welridor.UserCapture;
using System;
using UnityEngine;

public class UserCaptureUtility
{
    //*************************************************************************************
    //---------------------------UPLOAD------------------------------------------------------
    //*************************************************************************************

    public static void UploadSelfie(Texture2D selfie, Action<bool, string, Texture2D> callback)
    {
        UserCaptureAPI.UploadBody("selfie/upload", selfie, (success, headMeshString) =>
        {
            if (!success || headMeshString.IsNullOrEmpty())
            {
                callback.Invoke(false, null, null);
                return;
            }

            UserCaptureAPI.DownloadHeadTexture((status, bytes) =>
            {
                if (bytes == null)
                {
                    Debug.LogError("Head Texture is empty");
                    callback.Invoke(false, null, null);
                    return;
                }

                // The 1x1 size is only a starting size; LoadImage replaces it with the dimensions
                // of the decoded image.
                Texture2D headTex = new Texture2D(1, 1);
                headTex.LoadImage(bytes);
                headTex.Apply();
                callback.Invoke(true, headMeshString, headTex);
            });
        });
    }

    public static void UploadFront(Texture2D front, Action<bool, string> callback)
    {
        UserCaptureAPI.UploadBody("body-measurement/front", front, (success, result) =>
        {
            if (!success || result.IsNullOrEmpty())
            {
                // Failure yields string.Empty here but null from UploadSide, so callers should
                // check the flag rather than the string.
                callback.Invoke(false, string.Empty);
                return;
            }

            callback.Invoke(true, result);
        });
    }

    public static void UploadSide(Texture2D side, Action<bool, string> callback)
    {
        UserCaptureAPI.UploadBody("body-measurement/side", side, (success, result) =>
        {
            if (!success || result.IsNullOrEmpty())
            {
                callback.Invoke(false, null);
                return;
            }

            callback.Invoke(true, result);
        });
    }
}
