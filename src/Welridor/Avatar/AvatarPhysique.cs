/*
 * Reshapes an avatar's body bones from two JSON measurement sets, one taken from the front and one
 * from the side. Start waits five seconds, fetches both strings for the current user and hands
 * them through AvatarManager.Physique to SetCharacterPhysique, which parses them into
 * FrontPhysiqueModel and SidePhysiqueModel. SetPhysiqueMeasurement compares each value with a male
 * or female standard table that Init fills once, turns the difference into a scale factor with
 * MeasureIndividual, applies the Inspector adjustments and writes the result to the localScale of
 * the serialized bones. A Test menu entry runs the same path on default JSON from Resources.
 */
using Welridor.Avatar;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace Welridor.Avatar
{
    public class AvatarPhysique : MonoBehaviour
    {
        /// <summary>
        /// Bones whose localScale is overwritten. All except ChestLeft and chestRight must be
        /// assigned, since only those two are null-checked before use.
        /// </summary>
        [SerializeField] Transform headT;
        [SerializeField] Transform rightShoulder;
        [SerializeField] Transform leftShoulder;
        [SerializeField] Transform rightBicep;
        [SerializeField] Transform leftBicep;
        [SerializeField] Transform leftForearm;
        [SerializeField] Transform rightForearm;
        [SerializeField] Transform hipsT;
        [SerializeField] Transform waistT;
        [SerializeField] Transform rightButtSide;
        [SerializeField] Transform leftButtSide;
        [SerializeField] Transform rightThigh;
        [SerializeField] Transform leftThigh;
        [SerializeField] Transform rightCalves;
        [SerializeField] Transform leftCalves;
        [SerializeField] Transform chestT;
        [SerializeField] Transform ChestLeft;
        [SerializeField] Transform chestRight;

        /// <summary>
        /// Set by Init so the tables are filled only once; a second Add of an existing key would
        /// make Dictionary.Add throw.
        /// </summary>
        bool isInitialized;
        /// <summary>
        /// MeasureIndividual adds this to a factor above 1.1 and subtracts it from one below 0.9,
        /// pushing those factors further from 1.
        /// </summary>
        [SerializeField] float additiveFactor;
        /// <summary>
        /// Per-region offsets, added when the character counts as wide and subtracted otherwise.
        /// The waist, thigh, calf and chest offsets apply to both the front and the side factor of
        /// their region; buttAdj applies only to the side butt factor and hipsAdj only to the front
        /// hips factor.
        /// </summary>
        [Header("Additive Factor")] public float armAdj;
        [Header("Additive Factor")] public float shoulderAdj;
        [Header("Additive Factor")] public float buttAdj;
        [Header("Additive Factor")] public float thighsAdj;
        [Header("Additive Factor")] public float calvesAdj;
        [Header("Additive Factor")] public float hipsAdj;
        [Header("Additive Factor")] public float waistAdj;
        [Header("Additive Factor")] public float chestAdj;
        float head;
        /// <summary>
        /// Front-based factors from the latest SetPhysiqueMeasurement call, used mostly as the y
        /// scale.
        /// </summary>
        float arm;
        float shoulder;
        float butt;
        float thighs;
        float calves;
        float hips;
        float waist;
        float chest;

        /// <summary>
        /// Side-based factors from the latest call, used mostly as the z scale.
        /// </summary>
        float thighS;
        float calfS;
        float waistS;
        float chestS;
        float buttS;

        /// <summary>
        /// Standard measurements keyed by the same names as the JSON model fields; Init fills them
        /// and SetPhysiqueMeasurement picks the male or female pair.
        /// </summary>
        Dictionary<string, float> MaleStandardFrontPhysiqueModel = new Dictionary<string, float>();
        Dictionary<string, float> MaleStandardSidePhysiqueModel = new Dictionary<string, float>();
        Dictionary<string, float> FemaleStandardFrontPhysiqueModel = new Dictionary<string, float>();
        Dictionary<string, float> FemaleStandardSidePhysiqueModel = new Dictionary<string, float>();

        /// <summary>
        /// Runs as a Unity coroutine. The side JSON is requested inside the front callback, so both
        /// strings are at hand before anything is applied, and nothing is applied if either one is
        /// null or empty.
        /// </summary>
        IEnumerator Start()
        {
            yield return new WaitForSeconds(5);
            AssetFetcher.FetchFrontJson(User.Current.email, (frontJson) =>
            {
                AssetFetcher.FetchSideJson(User.Current.email, (sideJson) =>
                {
                    Debug.Log(frontJson);
                    Debug.Log(sideJson);
                    if (!string.IsNullOrEmpty(frontJson) && !string.IsNullOrEmpty(sideJson))
                    {
                        AvatarManager.Physique.SetCharacterPhysique(User.Current.isFemale, frontJson, sideJson);
                    }
                });
            });
        }

        /// <summary>
        /// Male and female tables use the same keys, so SetPhysiqueMeasurement can index whichever
        /// pair it picks in the same way. It must run before any lookup, or the indexers throw
        /// KeyNotFoundException.
        /// </summary>
        void Init()
        {
            if (isInitialized) return;
            MaleStandardFrontPhysiqueModel.Add("head_length", 0.175f);
            MaleStandardFrontPhysiqueModel.Add("chest_length", 0.433f);
            MaleStandardFrontPhysiqueModel.Add("thigh_length", 0.216f);
            MaleStandardFrontPhysiqueModel.Add("waist_length", 0.360f);
            MaleStandardFrontPhysiqueModel.Add("arm_length", 0.121f);
            MaleStandardFrontPhysiqueModel.Add("shoulder_length", 0.504f);
            MaleStandardFrontPhysiqueModel.Add("hips_length", 0.378f);
            MaleStandardFrontPhysiqueModel.Add("calf_length", 0.155f);

            MaleStandardSidePhysiqueModel.Add("thigh_side", 0.230f);
            MaleStandardSidePhysiqueModel.Add("calf_side", 0.157f);
            MaleStandardSidePhysiqueModel.Add("waist_side", 0.290f);
            MaleStandardSidePhysiqueModel.Add("chest_side", 0.350f);
            MaleStandardSidePhysiqueModel.Add("butt_length", 0.323f);


            FemaleStandardFrontPhysiqueModel.Add("head_length", 0.173f);
            FemaleStandardFrontPhysiqueModel.Add("chest_length", 0.322f);
            FemaleStandardFrontPhysiqueModel.Add("thigh_length", 0.192f);
            FemaleStandardFrontPhysiqueModel.Add("waist_length", 0.262f);
            FemaleStandardFrontPhysiqueModel.Add("arm_length", 0.094f);
            FemaleStandardFrontPhysiqueModel.Add("shoulder_length", 0.390f);
            FemaleStandardFrontPhysiqueModel.Add("hips_length", 0.321f);
            FemaleStandardFrontPhysiqueModel.Add("calf_length", 0.130f);

            FemaleStandardSidePhysiqueModel.Add("thigh_side", 0.197f);
            FemaleStandardSidePhysiqueModel.Add("calf_side", 0.147f);
            FemaleStandardSidePhysiqueModel.Add("waist_side", 0.265f);
            FemaleStandardSidePhysiqueModel.Add("chest_side", 0.526f);
            FemaleStandardSidePhysiqueModel.Add("butt_length", 0.256f);
            isInitialized = true;
        }

        /// <summary>
        /// Returns half of measured minus standard, plus 1, so a measurement equal to the standard
        /// gives 1. For example, a measured 0.60 against a standard 0.36 gives 0.12 + 1 = 1.12,
        /// which is above 1.1 and so also gains additiveFactor.
        /// </summary>
        float MeasureIndividual(float measured, float standard)
        {
            float value = 0.0f;
            value = (measured - standard) / 2;
            value = value + 1;
            // The additive factor applies only outside 0.9 to 1.1. For measured 0.40 against
            // standard 0.36 the value is 1.02 and stays as it is; a value below 0.9 needs the
            // measurement to be more than 0.2 under the standard.
            if (value > 1.1f) value = value + additiveFactor;
            else if (value < 0.9) value = value - additiveFactor;
            return value;
        }

        /// <summary>
        /// A waist_side above the standard one counts as wide; everything else counts as not wide.
        /// </summary>
        bool isCharacterFat(SidePhysiqueModel model, float standard)
        {
            if (model.waist_side > standard)
                return true;
            if (model.waist_side < 0.140f)
                return false;
            return false;
        }

        /// <summary>
        /// Init runs first so the standard tables exist. Every region follows the same steps: a
        /// factor from MeasureIndividual, plus or minus that region's adjustment, then a
        /// localScale. Most bones keep x at 1, take the front factor on y and the side factor on z.
        /// </summary>
        void SetPhysiqueMeasurement(bool isFemale, FrontPhysiqueModel front, SidePhysiqueModel side)
        {
            Init();

            // The waist_side standard of the chosen side table decides which of the two branches
            // runs.
            var standardFront = isFemale ? FemaleStandardFrontPhysiqueModel : MaleStandardFrontPhysiqueModel;
            var standardSide = isFemale ? FemaleStandardSidePhysiqueModel : MaleStandardSidePhysiqueModel;
            bool isfat = isCharacterFat(side, standardSide["waist_side"]);
            Debug.Log("character is Fat ? " + isfat.ToString());
            // The branches differ only in the sign of the adjustments, added here and subtracted
            // in the else branch. For a male shoulder_length of 0.504 and shoulderAdj 0.05, the
            // factor is exactly 1, giving 1.05 here and 0.95 in the other branch.
            if (isfat)
            {
                shoulder = MeasureIndividual(front.shoulder_length, standardFront["shoulder_length"]);
                shoulder = shoulder + shoulderAdj;
                // Shoulders scale evenly on all three axes from the front factor alone.
                rightShoulder.localScale = new Vector3(shoulder, shoulder, shoulder);
                leftShoulder.localScale = new Vector3(shoulder, shoulder, shoulder);
                Debug.Log("shoulder ---" + shoulder);

                arm = MeasureIndividual(front.arm_length, standardFront["arm_length"]);
                arm = arm + armAdj;
                // Arm girth comes only from the front arm_length, used for both y and z.
                rightBicep.localScale = new Vector3(1, arm, arm);
                leftBicep.localScale = new Vector3(1, arm, arm);
                Debug.Log("arm---" + arm);
                Debug.Log(leftBicep.localScale.ToString("F4"));
                // Forearms copy the bicep scale set just above, so the bicep lines must stay
                // first.
                rightForearm.localScale = rightBicep.localScale;
                leftForearm.localScale = leftBicep.localScale;

                hips = MeasureIndividual(front.hips_length, standardFront["hips_length"]);
                hips = hips + hipsAdj;
                // Butt depth comes from the side table's butt_length and drives the hips' z axis
                // as well as both butt-side bones.
                buttS = MeasureIndividual(side.butt_length, standardSide["butt_length"]);
                buttS = buttS + buttAdj;
                hipsT.localScale = new Vector3(1, hips, buttS);
                rightButtSide.localScale = new Vector3(1, buttS, buttS);
                leftButtSide.localScale = new Vector3(1, buttS, buttS);
                Debug.Log(hips + "---" + buttS);
                Debug.Log(leftButtSide.localScale.ToString("F4"));

                waist = MeasureIndividual(front.waist_length, standardFront["waist_length"]);
                waist = waist + waistAdj;
                // Both waist factors use waistAdj, so the front and side scale move by the same
                // amount.
                waistS = MeasureIndividual(side.waist_side, standardSide["waist_side"]);
                waistS = waistS + waistAdj;
                waistT.localScale = new Vector3(1, waist, waistS);
                Debug.Log(waist + "------" + waistS);
                Debug.Log(waistT.localScale.ToString("F4"));

                thighs = MeasureIndividual(front.thigh_length, standardFront["thigh_length"]);
                thighs = thighs + thighsAdj;
                // thighsAdj is applied to both the front and the side thigh factor.
                thighS = MeasureIndividual(side.thigh_side, standardSide["thigh_side"]);
                thighS = thighS + thighsAdj;
                rightThigh.localScale = new Vector3(1, thighs, thighS);
                leftThigh.localScale = new Vector3(1, thighs, thighS);
                Debug.Log(thighs + "----" + thighS);
                Debug.Log(leftThigh.localScale.ToString("F4"));

                calves = MeasureIndividual(front.calf_length, standardFront["calf_length"]);
                calves = calves + calvesAdj;
                calfS = MeasureIndividual(side.calf_side, standardSide["calf_side"]);
                calfS = calfS + calvesAdj;
                rightCalves.localScale = new Vector3(1, calves, calfS);
                leftCalves.localScale = new Vector3(1, calves, calfS);
                Debug.Log(calves + "------" + calfS);
                Debug.Log(rightCalves.localScale.ToString("F4"));

                chest = MeasureIndividual(front.chest_length, standardFront["chest_length"]);
                chest = chest + chestAdj;
                chestS = MeasureIndividual(side.chest_side, standardSide["chest_side"]);
                chestS = chestS + chestAdj;
                chestT.localScale = new Vector3(1, chest, chestS);
                Debug.Log(chest + "----" + chestS);
                Debug.Log(chestT.localScale.ToString("F4"));

                // The two chest-side bones are optional; when both are assigned they take the side
                // factor on x and z and the front factor on y.
                if (ChestLeft != null && chestRight != null)
                {
                    ChestLeft.localScale = new Vector3(chestS, chest, chestS);
                    chestRight.localScale = new Vector3(chestS, chest, chestS);
                }
            }
            else
            {
                shoulder = MeasureIndividual(front.shoulder_length, standardFront["shoulder_length"]);
                // Same per-region steps as the branch above, with each adjustment subtracted
                // instead of added.
                shoulder = shoulder - shoulderAdj;
                rightShoulder.localScale = new Vector3(shoulder, shoulder, shoulder);
                leftShoulder.localScale = new Vector3(shoulder, shoulder, shoulder);
                Debug.Log("shoulder ---" + shoulder);

                arm = MeasureIndividual(front.arm_length, standardFront["arm_length"]);
                arm = arm - armAdj;

                rightBicep.localScale = new Vector3(1, arm, arm);
                leftBicep.localScale = new Vector3(1, arm, arm);
                Debug.Log("arm---" + arm);
                Debug.Log(leftBicep.localScale.ToString("F4"));
                // As in the other branch, forearms copy the bicep scale just set.
                rightForearm.localScale = rightBicep.localScale;
                leftForearm.localScale = leftBicep.localScale;

                hips = MeasureIndividual(front.hips_length, standardFront["hips_length"]);
                hips = hips - hipsAdj;
                buttS = MeasureIndividual(side.butt_length, standardSide["butt_length"]);
                buttS = buttS - buttAdj;
                // Hips again take the front factor on y and the side butt factor on z.
                hipsT.localScale = new Vector3(1, hips, buttS);
                rightButtSide.localScale = new Vector3(1, buttS, buttS);
                leftButtSide.localScale = new Vector3(1, buttS, buttS);
                Debug.Log(hips + "---" + buttS);
                Debug.Log(leftButtSide.localScale.ToString("F4"));

                waist = MeasureIndividual(front.waist_length, standardFront["waist_length"]);
                waist = waist - waistAdj;
                waistS = MeasureIndividual(side.waist_side, standardSide["waist_side"]);
                waistS = waistS - waistAdj;
                waistT.localScale = new Vector3(1, waist, waistS);
                Debug.Log(waist + "------" + waistS);
                Debug.Log(waistT.localScale.ToString("F4"));

                thighs = MeasureIndividual(front.thigh_length, standardFront["thigh_length"]);
                thighs = thighs - thighsAdj;
                thighS = MeasureIndividual(side.thigh_side, standardSide["thigh_side"]);
                thighS = thighS - thighsAdj;
                rightThigh.localScale = new Vector3(1, thighs, thighS);
                leftThigh.localScale = new Vector3(1, thighs, thighS);
                Debug.Log(thighs + "----" + thighS);
                Debug.Log(leftThigh.localScale.ToString("F4"));

                calves = MeasureIndividual(front.calf_length, standardFront["calf_length"]);
                calves = calves - calvesAdj;
                calfS = MeasureIndividual(side.calf_side, standardSide["calf_side"]);
                calfS = calfS - calvesAdj;
                rightCalves.localScale = new Vector3(1, calves, calfS);
                leftCalves.localScale = new Vector3(1, calves, calfS);
                Debug.Log(calves + "------" + calfS);
                Debug.Log(rightCalves.localScale.ToString("F4"));

                chest = MeasureIndividual(front.chest_length, standardFront["chest_length"]);
                chest = chest - chestAdj;
                chestS = MeasureIndividual(side.chest_side, standardSide["chest_side"]);
                chestS = chestS - chestAdj;
                chestT.localScale = new Vector3(1, chest, chestS);

                if (ChestLeft != null && chestRight != null)
                {
                    ChestLeft.localScale = new Vector3(chestS, chest, chestS);
                    chestRight.localScale = new Vector3(chestS, chest, chestS);
                }
                Debug.Log(chest + "----" + chestS);
                Debug.Log(chestT.localScale.ToString("F4"));
            }

        }



        /// <summary>
        /// Returns without change when either string is null or empty. JsonUtility fills public
        /// fields whose names match the JSON keys; a missing key leaves 0, so a male waist_length
        /// of 0 against 0.360 gives a factor of 0.82, below 0.9, which then loses additiveFactor.
        /// </summary>
        public void SetCharacterPhysique(bool isFemale, string jsonFront, string jsonSide)
        {
            if (string.IsNullOrEmpty(jsonSide) || string.IsNullOrEmpty(jsonFront))
            {
                return;
            }
            SetPhysiqueMeasurement(isFemale, JsonUtility.FromJson<FrontPhysiqueModel>(jsonFront), JsonUtility.FromJson<SidePhysiqueModel>(jsonSide));
        }

        /// <summary>
        /// Editor menu entry that loads the default front and side text assets from
        /// Resources/Avatar and applies them with the male standards, logging an error and
        /// returning if either asset is missing.
        /// </summary>
        [ContextMenu("Test")]
        void Test()
        {
            TextAsset frontPhysique = Resources.Load("Avatar/defaultFrontPhysique") as TextAsset;
            if (frontPhysique == null)
            {
                Debug.LogError("Add defaultPhysique.json in resources folder");
                return;
            }
            FrontPhysiqueModel physique = JsonUtility.FromJson<FrontPhysiqueModel>(frontPhysique.text);

            TextAsset sidePhysique = Resources.Load("Avatar/defaultSidePhysique") as TextAsset;
            if (sidePhysique == null)
            {
                Debug.LogError("Add defaultPhysique.json in resources folder");
                return;
            }
            // The parsed model is never used, because the call below passes the raw strings.
            SidePhysiqueModel sphysique = JsonUtility.FromJson<SidePhysiqueModel>(sidePhysique.text);
            Debug.Log(frontPhysique.ToString());
            // TextAsset.ToString returns the asset text, so the raw JSON goes through
            // SetCharacterPhysique's own parsing.
            SetCharacterPhysique(false, frontPhysique.ToString(), sidePhysique.ToString());
        }


    }


    /// <summary>
    /// Front measurements deserialized by JsonUtility; field names must match both the JSON keys
    /// and the standard table keys.
    /// </summary>
    public class FrontPhysiqueModel
    {
        public float head_length;
        public float chest_length;
        public float thigh_length;
        public float waist_length;
        public float arm_length;
        public float shoulder_length;
        public float hips_length;
        public float calf_length;
    }

    /// <summary>
    /// Side measurements; butt_length sits here rather than in the front model and feeds the hips
    /// and butt depth.
    /// </summary>
    public class SidePhysiqueModel
    {
        public float thigh_side;
        public float calf_side;
        public float waist_side;
        public float chest_side;
        public float butt_length;
    }
}
