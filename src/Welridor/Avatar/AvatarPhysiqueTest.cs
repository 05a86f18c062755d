/*
 * Loads the default front and side physique JSON from Resources and passes the text to an
 * AvatarPhysique; if either asset is missing, it logs an error and applies nothing.
 */
using UnityEngine;


namespace Welridor.Avatar
{
    /// <summary>
    /// Editor hook that runs the default physique files through the referenced AvatarPhysique
    /// component.
    /// </summary>
    public class AvatarPhysiqueTest : MonoBehaviour
    {
        public AvatarPhysique physique;

        [ContextMenu("Test")]
        void Test()
        {
            // The path is relative to a Resources folder and has no extension; the cast gives null
            // if the asset is absent or is not a TextAsset.
            TextAsset frontPhysique = Resources.Load("Avatar/defaultFrontPhysique") as TextAsset;
            if (frontPhysique == null)
            {
                Debug.LogError("Add defaultPhysique.json in resources folder");
                return;
            }
            FrontPhysiqueModel fphysique = JsonUtility.FromJson<FrontPhysiqueModel>(frontPhysique.text);

            TextAsset sidePhysique = Resources.Load("Avatar/defaultSidePhysique") as TextAsset;
            if (sidePhysique == null)
            {
                Debug.LogError("Add defaultPhysique.json in resources folder");
                return;
            }
            SidePhysiqueModel sphysique = JsonUtility.FromJson<SidePhysiqueModel>(sidePhysique.text);
            Debug.Log(frontPhysique.ToString());
            // TextAsset.ToString returns the asset's text, so raw JSON is passed.
            physique.SetCharacterPhysique(false, frontPhysique.ToString(), sidePhysique.ToString());
        }
    }
}
