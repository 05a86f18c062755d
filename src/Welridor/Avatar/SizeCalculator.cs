/*
 * Estimates a letter clothing size for tops and bottoms from the current user's height and the
 * body proportions stored in per-user front and side JSON files. Each public call stores the
 * height, fills the size tables once, and loads both models. It then treats each girth as an
 * ellipse whose radii are half the front width and half the side depth, each proportion scaled by
 * height. The perimeter is matched to the nearest value in a gendered table, and the labels are
 * parsed as ClothSize, with the member of greatest underlying value returned. Height and both
 * models are static state read by the private calculators, so they must be set before any
 * calculator runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

namespace Welridor.Avatar
{
    public static class SizeCalculator
    {
        /// <summary>
        /// Guards TryInit: Dictionary.Add throws on a duplicate key, so a second fill would fail
        /// without this flag.
        /// </summary>
        private static bool inited = false;
        /// <summary>
        /// Every table uses the same five labels, and they must be ClothSize member names, or
        /// Enum.Parse throws in the public methods.
        /// </summary>
        private static Dictionary<string, float> maleTopsChestSizeMap = new Dictionary<string, float>();
        private static Dictionary<string, float> maleTopWaistSizeMap = new Dictionary<string, float>();
        private static Dictionary<string, float> maleTopHipSizeMap = new Dictionary<string, float>();
        private static Dictionary<string, float> maleBottomsWaistSizeMap = new Dictionary<string, float>();
        private static Dictionary<string, float> maleBottomHipSizeMap = new Dictionary<string, float>();
        private static Dictionary<string, float> femaleTopsChestSizeMap = new Dictionary<string, float>();
        private static Dictionary<string, float> femaleTopWaistSizeMap = new Dictionary<string, float>();
        private static Dictionary<string, float> femaleTopHipSizeMap = new Dictionary<string, float>();
        private static Dictionary<string, float> femaleBottomsWaistSizeMap = new Dictionary<string, float>();
        private static Dictionary<string, float> femaleBottomsHipSizeMap = new Dictionary<string, float>();
        /// <summary>
        /// Set at the start of each public call; GetRadiusX and GetRadiusY multiply every
        /// proportion by it.
        /// </summary>
        private static float height;
        /// <summary>
        /// frontModel supplies the widths and sideModel the depths for the same girth names.
        /// </summary>
        private static FrontPhysiqueModel frontModel;
        private static SidePhysiqueModel sideModel;

        private static void TryInit()
        {
            if (inited)
            {
                return;
            }
            //------------------------MALE-------------------------------
            maleTopsChestSizeMap.Add("S", 99.44f);
            maleTopsChestSizeMap.Add("M", 104.14f);
            maleTopsChestSizeMap.Add("L", 109.22f);
            maleTopsChestSizeMap.Add("XL", 116.22f);
            maleTopsChestSizeMap.Add("XXL", 124.46f);

            maleTopWaistSizeMap.Add("S", 83.82f);
            maleTopWaistSizeMap.Add("M", 88.9f);
            maleTopWaistSizeMap.Add("L", 96.52f);
            maleTopWaistSizeMap.Add("XL", 106.68f);
            maleTopWaistSizeMap.Add("XXL", 114.3f);

            maleTopHipSizeMap.Add("S", 99.06f);
            maleTopHipSizeMap.Add("M", 104.14f);
            maleTopHipSizeMap.Add("L", 109.22f);
            maleTopHipSizeMap.Add("XL", 116.84f);
            maleTopHipSizeMap.Add("XXL", 124.46f);

            maleBottomsWaistSizeMap.Add("S", 83.82f);
            maleBottomsWaistSizeMap.Add("M", 88.9f);
            maleBottomsWaistSizeMap.Add("L", 96.52f);
            maleBottomsWaistSizeMap.Add("XL", 106.68f);
            maleBottomsWaistSizeMap.Add("XXL", 114.3f);

            maleBottomHipSizeMap.Add("S", 99.06f);
            maleBottomHipSizeMap.Add("M", 104.14f);
            maleBottomHipSizeMap.Add("L", 106.68f);
            maleBottomHipSizeMap.Add("XL", 114.3f);
            maleBottomHipSizeMap.Add("XXL", 119.38f);
            //------------------------FEMALE-------------------------------
            femaleTopsChestSizeMap.Add("S", 88.82f);
            femaleTopsChestSizeMap.Add("M", 93.9f);
            femaleTopsChestSizeMap.Add("L", 99.98f);
            femaleTopsChestSizeMap.Add("XL", 106.06f);
            femaleTopsChestSizeMap.Add("XXL", 113.03f);

            femaleTopWaistSizeMap.Add("S", 76.2f);
            femaleTopWaistSizeMap.Add("M", 83.82f);
            femaleTopWaistSizeMap.Add("L", 91.44f);
            femaleTopWaistSizeMap.Add("XL", 96.52f);
            femaleTopWaistSizeMap.Add("XXL", 106.68f);

            femaleTopHipSizeMap.Add("S", 96.44f);
            femaleTopHipSizeMap.Add("M", 101.52f);
            femaleTopHipSizeMap.Add("L", 106.6f);
            femaleTopHipSizeMap.Add("XL", 111.68f);
            femaleTopHipSizeMap.Add("XXL", 116.76f);

            femaleBottomsWaistSizeMap.Add("S", 76.2f);
            femaleBottomsWaistSizeMap.Add("M", 83.82f);
            femaleBottomsWaistSizeMap.Add("L", 91.44f);
            femaleBottomsWaistSizeMap.Add("XL", 96.52f);
            femaleBottomsWaistSizeMap.Add("XXL", 106.68f);

            femaleBottomsHipSizeMap.Add("S", 101.6f);
            femaleBottomsHipSizeMap.Add("M", 106.68f);
            femaleBottomsHipSizeMap.Add("L", 111.68f);
            femaleBottomsHipSizeMap.Add("XL", 116.6f);
            femaleBottomsHipSizeMap.Add("XXL", 121.2f);

            inited = true;
        }

        private static string CalculateSize(Dictionary<string, float> dict, float size, bool isFemale)
        {
            // Ranks the table values by distance from the measured perimeter and keeps the
            // closest. OrderBy is stable, so a tie goes to the value enumerated first. Example:
            // 101 against the male chest table is 1.56 from S and 3.14 from M, giving S. A value
            // past either end maps to the end label, so every input yields a key.
            float nearestSize = dict.Values.ToList().OrderBy(x => Mathf.Abs(size - x)).First();

            Debug.Log(nearestSize);

            // Maps the chosen value back to its label. Within each table the values are distinct,
            // so the first match is the only one.
            return dict.Where(x => x.Value == nearestSize).First().Key;
        }

        private static string CalculateTopChestSize(bool isFemale)
        {
            // If the width or depth is zero the method returns null, and the caller returns no
            // size.
            if (GetRadiusX("chest", frontModel) == 0 || GetRadiusY("chest", sideModel) == 0)
            {
                return null;
            }
            // Example: a front radius of 16 and a side radius of 12 give a perimeter near 88.4,
            // nearest the male chest S value of 99.44.
            float size = CalculateEllipsePerimeter(GetRadiusX("chest", frontModel), GetRadiusY("chest", sideModel));

            Debug.Log(size);

            // isFemale only picks the table; the measurement is the same for both.
            Dictionary<string, float> map = isFemale ? femaleTopsChestSizeMap : maleTopsChestSizeMap;

            return CalculateSize(map, size, isFemale);
        }

        private static string CalculateTopWaistSize(bool isFemale)
        {
            if (GetRadiusX("waist", frontModel) == 0 || GetRadiusY("waist", sideModel) == 0)
            {
                return null;
            }
            float size = CalculateEllipsePerimeter(GetRadiusX("waist", frontModel), GetRadiusY("waist", sideModel));

            Debug.Log(size);

            Dictionary<string, float> map = isFemale ? femaleTopWaistSizeMap : maleTopWaistSizeMap;

            return CalculateSize(map, size, isFemale);
        }

        private static string calculateTopHipSize(bool isFemale)
        {
            if (GetRadiusX("hip", frontModel) == 0 || GetRadiusY("hip", sideModel) == 0)
            {
                return null;
            }
            float size = CalculateEllipsePerimeter(GetRadiusX("hip", frontModel), GetRadiusY("hip", sideModel));

            Debug.Log(size);

            Dictionary<string, float> map = isFemale ? femaleTopHipSizeMap : maleTopHipSizeMap;

            return CalculateSize(map, size, isFemale);
        }

        private static string CalculateBottomWaistSize(bool isFemale)
        {
            if (GetRadiusX("waist", frontModel) == 0 || GetRadiusY("waist", sideModel) == 0)
            {
                return null;
            }
            // Uses the same waist radii as CalculateTopWaistSize and only the table differs, so
            // one body can get different top and bottom labels.
            float size = CalculateEllipsePerimeter(GetRadiusX("waist", frontModel), GetRadiusY("waist", sideModel));

            Dictionary<string, float> map = isFemale ? femaleBottomsWaistSizeMap : maleBottomsWaistSizeMap;

            return CalculateSize(map, size, isFemale);
        }

        private static string CalculateBottomHipSize(bool isFemale)
        {
            if (GetRadiusX("hip", frontModel) == 0 || GetRadiusY("hip", sideModel) == 0)
            {
                return null;
            }
            // The hip depth comes from the side model's butt_length field.
            float size = CalculateEllipsePerimeter(GetRadiusX("hip", frontModel), GetRadiusY("hip", sideModel));

            Dictionary<string, float> map = isFemale ? femaleBottomsHipSizeMap : maleBottomHipSizeMap;

            return CalculateSize(map, size, isFemale);
        }
        private static float GetRadiusX(string param, FrontPhysiqueModel model)
        {
            // Starts at zero, so an unmatched name gives a zero radius, which the calculators
            // treat as no size.
            float length = 0;
            switch (param)
            {
                case "waist":
                    length = model.waist_length * height;
                    break;
                case "hip":
                    length = model.hips_length*height;
                    break;
                case "chest":
                    length = model.chest_length * height;
                    break;
            }
            // Halves the scaled width to get a semi-axis. Example: a proportion of 0.2 at height
            // 170 gives 34, so the radius is 17.
            return length / 2f;
        }

        private static float GetRadiusY(string param, SidePhysiqueModel model)
        {
            float length = 0;
            switch (param)
            {
                case "waist":
                    length = model.waist_side * height;
                    break;
                case "hip":
                    length = model.butt_length*height;
                    break;
                case "chest":
                    length = model.chest_side * height;
                    break;
            }
            return length / 2f;
        }

        private static float CalculateEllipsePerimeter(float x, float y)
        {
            // Ramanujan's approximation of an ellipse perimeter from its two semi-axes. With equal
            // radii r it reduces to π(6r − 4r) = 2πr, the circle's circumference.
            return Mathf.PI * (3 * (x + y) - Mathf.Sqrt((3 * x + y) * (x + 3 * y)));
        }

        private static void readFrontJson()
        {
            string p = PathUtility.ToFrontPhysiqueJson(User.Current.email);
            // If the file is absent frontModel is emptied, so no size comes from an earlier
            // user's data: its zero widths give no size.
            if (!File.Exists(p))
            {
                frontModel = new FrontPhysiqueModel();
                return;
            }
            // The file is there, so the fetch reads it and runs the callback at once, before the
            // calculation that follows this call.
            AssetFetcher.FetchFrontJson(User.Current.email, (str) =>
            {
                frontModel = JsonConvert.DeserializeObject<FrontPhysiqueModel>(str);
            });
        }

        private static void readSideJson()
        {
            string p = PathUtility.ToSidePhysiqueJson(User.Current.email);
            // As with the front file, a missing side file leaves a fresh model instead of an
            // earlier user's data.
            if (!File.Exists(p))
            {
                sideModel = new SidePhysiqueModel();
                return;
            }
            AssetFetcher.FetchSideJson(User.Current.email, (str) =>
            {
                sideModel = JsonConvert.DeserializeObject<SidePhysiqueModel>(str);
            });
        }

        public static string calculateTopSize(bool isFemale)
        {
            // Height is stored before any radius is read, since every radius scales by it.
            height = User.Current.height;
            Debug.Log(height);
            TryInit();
            // Both models must be loaded before the calculators run; the two reads do not depend
            // on each other, so their order does not matter.
            readSideJson();
            readFrontJson();

            // A zero width or depth gives no size, and then no size is returned.
            string chest = CalculateTopChestSize(isFemale), waist = CalculateTopWaistSize(isFemale), hip = calculateTopHipSize(isFemale);
            if (chest == null || waist == null || hip == null) return null;
            // Enum.Parse with this overload is case-sensitive and throws on a name that is not in
            // ClothSize.
            ClothSize chestSize = (ClothSize)Enum.Parse(typeof(ClothSize), chest);
            ClothSize waistSize = (ClothSize)Enum.Parse(typeof(ClothSize), waist);

            ClothSize hipSize = (ClothSize)Enum.Parse(typeof(ClothSize), hip);

            Debug.Log(chestSize + "  " + waistSize + "\t" + hipSize);
            // Takes the member with the greatest underlying value of the three, so the result
            // follows the values ClothSize declares.
            int res = FindLargest((int)chestSize, (int)waistSize, (int)hipSize);
            ClothSize enumVal = (ClothSize)res;

            Debug.Log(enumVal.ToString());

            return enumVal.ToString();
        }

        public static string calculateBottomSize(bool isFemale)
        {
            height = User.Current.height;
            Debug.Log(height);
            TryInit();
            readSideJson();
            readFrontJson();

            string waist = CalculateBottomWaistSize(isFemale), hip = CalculateBottomHipSize(isFemale);
            // If either measurement is missing the result is null, as in calculateTopSize.
            if (waist == null || hip == null) return null;
            ClothSize waistSize = (ClothSize)Enum.Parse(typeof(ClothSize), waist);
            ClothSize hipSize = (ClothSize)Enum.Parse(typeof(ClothSize), hip);

            // The two-value overload returns the larger underlying value.
            int res = FindLargest((int)waistSize, (int)hipSize);

            ClothSize enumVal = (ClothSize)res;

            return enumVal.ToString();
        }

        private static int FindLargest(int num1, int num2, int num3)
        {
            // Ties fall to the later argument, which holds the same value anyway. Example: (1, 3,
            // 2) fails 1 > 3, then 3 > 2 returns 3.
            if (num1 > num2)
            {
                if (num1 > num3)
                    return num1;
                else
                    return num3;
            }
            else
            {
                if (num2 > num3)
                    return num2;
                else
                    return num3;
            }
        }

        private static int FindLargest(int num1, int num2)
        {
            if (num1 > num2)
                return num1;
            else
                return num2;
        }

    }
}
