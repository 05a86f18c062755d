/*
 * Turns captured photos into stored user assets. Each Manage method uploads through
 * UserCaptureUtility, writes the returned head mesh and texture or the measurement JSON under the
 * current user's email through AssetWriter, then notifies listeners. Each of the three captures
 * has two overloads. One only raises an event and reports failure through logs or alerts. The
 * other also calls a callback, which runs at once on the null-texture path and after the events on
 * success.
 */
using System;
using Welridor.UserCapture;
using UnityEngine;

namespace Welridor
{
    public class UserCaptureManager
    {
        int count;
        public int countMeasurement;
        public event Action OnHeadManaged;
        public event Action OnFrontManaged;
        public event Action OnSideManaged;
        public event Action OnMeasurementUpdated;

        public void ManageSelfie(Texture2D tex)
        {
            if (tex == null)
            {
                Debug.LogWarning("Selfie texture is empty");
                return;
            }

            // On success UploadSelfie guarantees a non-empty mesh string and a loaded texture, so
            // headTex can be encoded without a null check.
            UserCaptureUtility.UploadSelfie(tex, (selfieSent, headMeshString, headTex) =>
            {
                if (!selfieSent)
                {
                    Debug.LogError("Head OBJ/TEX failed");
                    AlertBox.Instance.Show("face texture failed!");
                    // Only this failure path calls StopClothUpload in this class.
                    LoadingScreen.Global.StopClothUpload();
                    return;
                }
                //Handle head reception:
                //*********************

                AssetWriter.WriteHeadMesh(User.Current.email, headMeshString);
                AssetWriter.WriteHeadTex(User.Current.email, headTex.EncodeToPNG());

                AlertBox.Instance.Show("Face Updated!");

                // Raised only after both write calls, so handlers run after the head assets have
                // been handed to AssetWriter.
                if (OnHeadManaged != null)
                {
                    OnHeadManaged();
                }
            });
        }

        public void ManageFront(Texture2D tex)
        {
            if (tex == null)
            {
                Debug.LogError("Front measurements failed");
                return;
            }

            UserCaptureUtility.UploadFront(tex, (sentFront, frontJson) =>
            {
                // This overload only logs failure: no alert is shown and OnFrontManaged is not
                // raised.
                if (!sentFront)
                {
                    Debug.LogError("Front measurements failed");
                    return;
                }
                Debug.Log("Front measurements success");

                AssetWriter.WriteFrontJson(User.Current.email, frontJson);

                if (OnFrontManaged != null)
                {
                    OnFrontManaged();
                }
            });

        }

        public void ManageSide(Texture2D tex)
        {
            if (tex == null)
            {
                Debug.LogError("Side measurements failed");
                return;
            }

            UserCaptureUtility.UploadSide(tex, (sentSide, sideJson) =>
            {
                if (!sentSide)
                {
                    Debug.LogError("Side measurements failed");
                    // Unlike the front overload, a failed side upload also shows an alert.
                    AlertBox.Instance.Show("Measurement update failed. Please try again.");
                    return;
                }

                Debug.Log("Side measurements success");
                AssetWriter.WriteSideJson(User.Current.email, sideJson);

                if (OnSideManaged != null)
                {
                    OnSideManaged();
                }
             
            });
        }

        public void ManageFront(Texture2D tex, System.Action<bool, string> callback)
        {
            if (tex == null)
            {
                Debug.LogError("Front measurements failed");
                // A null texture is reported through the callback at once, before any request,
                // with a null result string.
                callback.Invoke(false, null);
                return;
            }

            UserCaptureUtility.UploadFront(tex, (sentFront, frontJson) =>
            {
                if (!sentFront)
                {
                    Debug.LogError("Front measurements failed");
                    callback.Invoke(false, null);
                    return;
                }
                Debug.Log("Front measurements success");

                AssetWriter.WriteFrontJson(User.Current.email, frontJson);

                if (OnFrontManaged != null)
                {
                    OnFrontManaged();
                }

                // The callback fires after OnFrontManaged, so event handlers run before the caller
                // sees the JSON.
                callback.Invoke(true, frontJson);
            });
        }

        /// <summary>
        /// Mirrors the callback ManageFront for the side image. It raises OnSideManaged before
        /// calling back with the side JSON, and shows no alert on failure.
        /// </summary>
        public void ManageSide(Texture2D tex, System.Action<bool, string> callback)
        {
            if (tex == null)
            {
                Debug.LogError("Side measurements failed");
                callback.Invoke(false, null);
                return;
            }

            UserCaptureUtility.UploadSide(tex, (sentSide, sideJson) =>
            {
                if (!sentSide)
                {
                    Debug.LogError("Side measurements failed");
                    callback.Invoke(false, null);
                    return;
                }

                Debug.Log("Side measurements success");
                AssetWriter.WriteSideJson(User.Current.email, sideJson);

                if (OnSideManaged != null)
                {
                    OnSideManaged();
                }
                
                callback.Invoke(true, sideJson);
            });
        }

        /// <summary>
        /// Callback variant of ManageSelfie. It writes the same head assets but shows no alert,
        /// leaves the loading screen alone and does not raise OnHeadManaged.
        /// </summary>
        public void ManageSelfie(Texture2D tex, Action<bool> callback)
        {
            if (tex == null)
            {
                Debug.LogWarning("Selfie texture is empty");
                callback.Invoke(false);
                return;
            }

            UserCaptureUtility.UploadSelfie(tex, (selfieSent, headMeshString, headTex) =>
            {
                if (!selfieSent)
                {
                    Debug.LogError("Head OBJ/TEX failed");
                    callback.Invoke(false);
                    return;
                }
                //Handle head reception:
                //*********************

                AssetWriter.WriteHeadMesh(User.Current.email, headMeshString);
                AssetWriter.WriteHeadTex(User.Current.email, headTex.EncodeToPNG());

                callback.Invoke(true);
            });
        }
    }
}
