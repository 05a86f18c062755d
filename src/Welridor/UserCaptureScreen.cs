/*
 * Runs a three-step camera capture: a selfie, then a frontal and a side body photo. When done it
 * raises OnDone with the three frames and hides itself. Open shows the screen, resets the stage
 * and the snapshot array, opens the selfie panel, and starts the camera feed once camera
 * permission is held. Snap stores the current frame at the index of the current stage and
 * advances; Skip advances without storing, which leaves that slot null. UpdateUI reads the shared
 * stage and mode fields to choose the feed rotation, outline sprite, header text and camera for
 * each step.
 */
using System.Collections;
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
namespace Welridor
{
    public class UserCaptureScreen : MonoBehaviour
    {
        [SerializeField] GenderScreen m_GenderScreen;
        [Header("UI Components")]
        [SerializeField] RawImage feedDisplay;

        [SerializeField] Text header;
        [SerializeField] Image outlineDisplay;
        [SerializeField] Sprite faceOutline;
        [Header("UI Assets")]
        [SerializeField] Sprite[] maleFrontOutlines;
        [SerializeField] Sprite[] femaleFrontOutlines;
        [SerializeField] Sprite[] maleSideOutlines;
        [SerializeField] Sprite[] femaleSideOutlines;

        /// <summary>
        /// The stage values double as indices into snaps, so they must stay 0, 1 and 2 to fit the
        /// three-slot array created in Open.
        /// </summary>
        const int SELFIE_STAGE = 0;
        const int FRONT_STAGE = 1;
        const int SIDE_STAGE = 2;

        /// <summary>
        /// mode indexes the outline sprite arrays, so each of those arrays needs at least two
        /// entries.
        /// </summary>
        const int FRONT_CAM = 0;
        const int BACK_CAM = 1;

        Texture2D[] snaps;
        CameraUtility camUtil;
        int stage, mode;


        public event Action<Texture2D, Texture2D, Texture2D> OnDone;


        public InformationPanel selfiePanel, measurementPanel;
        /// <summary>
        /// The panel handlers only stop and hide their own panel; they do not change the capture
        /// stage.
        /// </summary>
        void Start()
        {
            selfiePanel.onDone += SelfiePanel_onDone;
            measurementPanel.onDone += MeasurementPanel_onDone;
        }

        void MeasurementPanel_onDone()
        {
            measurementPanel.stop();
            measurementPanel.gameObject.SetActive(false);
        }

        public void Open()
        {
            Debug.Log(1);
            gameObject.Show();
            // The feed opens once the camera may be used: at once, or when the permission is granted.
            if (!UniAndroidPermission.Has(AndroidPermission.CAMERA))
                UniAndroidPermission.Ask(AndroidPermission.CAMERA, () =>
                 {
                     StartCoroutine(OpenFeed());
                 }, () =>
                 {
                     // When run from the selfie stage, the first Skip moves to the front stage and
                     // the second calls Done, which raises OnDone and hides the screen.
                     Skip();
                     Skip();
                 }, () =>
                 {
                     Skip();
                     Skip();
                 });
            else
                StartCoroutine(OpenFeed());

            stage = SELFIE_STAGE;
            mode = FRONT_CAM;

            selfiePanel.Open();

            // Creates a fresh array on each Open, so frames from an earlier run are not reported
            // again.
            snaps = new Texture2D[3];
        }

        void SelfiePanel_onDone()
        {
            selfiePanel.stop();
            selfiePanel.gameObject.SetActive(false);
        }

        /// <summary>
        /// Starts the camera the same way as OpenFeed, but without the delay.
        /// </summary>
        void ReOpenFeed()
        {
            camUtil = new CameraUtility();
            camUtil.Run();
            camUtil.OpenFront();
            feedDisplay.texture = camUtil.Feed;
            UpdateUI();
        }
        IEnumerator OpenFeed()
        {

            yield return new WaitForSeconds(0.1f);


            camUtil = new CameraUtility();
            Debug.Log("Permission allowed and now time to open up camera");
            camUtil.Run();
            camUtil.OpenFront();
            feedDisplay.texture = camUtil.Feed;
            UpdateUI();
        }

        [ContextMenu("Skip")]
        public void Skip()
        {
            if (stage == SELFIE_STAGE)
            {
                measurementPanel.Open();
                stage = FRONT_STAGE;
                UpdateUI();
            }
            else Done();
        }

        [ContextMenu("Snap")]
        public void Snap()
        {
            // Stores the frame at the stage's index; a snap taken in the front stage, for example,
            // fills snaps[1].
            snaps[stage] = camUtil.Feed.GetFrame();

            if (stage == SELFIE_STAGE)
            {
                measurementPanel.Open();
                stage = FRONT_STAGE;
                UpdateUI();
            }
            else if (stage == FRONT_STAGE)
            {
                stage = SIDE_STAGE;
                UpdateUI();
            }
            else if (stage == SIDE_STAGE)
            {
                Done();
            }
        }

        [ContextMenu("Flip")]
        public void Flip()
        {
            // Flip does nothing in the selfie stage. Elsewhere it only toggles mode, which changes
            // the outline sprite UpdateUI picks, because the front and side stages always call
            // OpenBack.
            if (stage == SELFIE_STAGE) return;

            if (mode == BACK_CAM)
                mode = FRONT_CAM;
            else mode = BACK_CAM;

            UpdateUI();
        }
        public void UpdateUI()
        {
            switch (stage)
            {
                case SELFIE_STAGE:
                    // The selfie feed is turned 180 degrees about the X and Z axes; the body
                    // stages reset the rotation to zero.
                    feedDisplay.transform.localEulerAngles = new Vector3(180, 0, 180);
                    outlineDisplay.sprite = faceOutline;
                    header.text = "Step 1 / 3 - Selfie Mode";
                    // Falls back to the back camera when OpenFront returns false.
                    if (!camUtil.OpenFront())
                    {
                        camUtil.OpenBack();
                    }

                    break;
                case FRONT_STAGE:
                    feedDisplay.transform.localEulerAngles = Vector3.zero;
                    // User.Current.isFemale picks the sprite array and mode picks the sprite
                    // within it.
                    outlineDisplay.sprite = (User.Current.isFemale ? femaleFrontOutlines : maleFrontOutlines)[mode];
                    header.text = "Step 2 / 3 - Frontal";
                    camUtil.OpenBack();


                    break;
                case SIDE_STAGE:
                    feedDisplay.transform.localEulerAngles = Vector3.zero;
                    outlineDisplay.sprite = (User.Current.isFemale ? femaleSideOutlines : maleSideOutlines)[mode];
                    header.text = "Step 3 / 3 - Side Pose";
                    camUtil.OpenBack();

                    break;


            }
        }

        void Done()
        {

            // Slots for skipped stages are still null when they are passed on.
            OnDone?.Invoke(snaps[SELFIE_STAGE], snaps[FRONT_STAGE], snaps[SIDE_STAGE]);
            gameObject.Hide();
        }
    }
}
