using System;

using UnityEngine;

using Newtonsoft.Json;


namespace Welridor.Clothes
{
    // The Cloth Creator Model , Contains all the Methods and Variables required to Save a Cloth.

    public class ClothCreator
    {
        public ClothCreator()
        {
            Parameters = new ClothCreationParams();
        }


        //  Cloth Creation Parameters 
        public ClothCreationParams Parameters { get; private set; }


        // Sets the Cloth Asset ID
        public void SetClothId(string id)
        {
            Parameters.clothId = id;
        }

        // Sets the Cloth Color.
        public void SetColor(string color)
        {
            Parameters.rgbValue = color;
        }

        // Sets the Cloth Graphic.
        public void SetGraphic(string graphic)
        {
            // A null graphic is stored as an empty string, the same value RemoveGraphic uses.
            if (graphic == null)
                Parameters.graphicsName = string.Empty;
            else
                Parameters.graphicsName = graphic;
        }


        // Removes the Cloth Graphic.
        public void RemoveGraphic()
        {

           Parameters.graphicsName = string.Empty;

        }


        // Sets the Cloth Pattern.
        public void SetPattern(string pattern)
        {

            // A null pattern falls back to "black", but RemovePattern stores an empty string, so
            // the two cases send different values.
            if (pattern == null)
                Parameters.patternName = "black";
            else
                Parameters.patternName = pattern;
        }


        // Removes the Cloth Pattern.
        public void RemovePattern()
        {

            Parameters.patternName = string.Empty;
        }


        // Sets the Cloth Material.
        public void SetMaterial(string mat)
        {
            Parameters.materialName = mat;
        }

        // Sets the Piece's Length Variation.
        public void SetLength(string length)
        {
            // UI keys map to the server's length codes, from "1" (thigh) to "4" (full); an unknown
            // key stores an empty string.
            string lengthvar = string.Empty;

            switch (length)
            {
                case "length_full":

                    lengthvar = "4";

                    break;

                case "length_calf":

                    lengthvar = "3";

                    break;

                case "length_knee":

                    lengthvar = "2";

                    break;

                case "length_thigh":

                    lengthvar = "1";

                    break;

                default:

                    lengthvar = string.Empty;
                    break;
            }

            // Writing an empty string here makes this field non-null, which HasVariation
            // counts as set.
            Parameters.variations.length = lengthvar;


        }

        // Sets the Piece's Neck Variation.
        public void SetNeck(string neck)
        {

            // UI keys lose their "neck_" prefix; any unlisted key stores an empty string.
            string neckvar = string.Empty;

            switch (neck)
            {
                case "neck_v":

                    neckvar = "v";

                    break;

                case "neck_deepv":

                    neckvar = "deepv";

                    break;


                case "neck_high":

                    neckvar = "high";

                    break;

                case "neck_crew":


                    neckvar = "crew";

                    break;

                case "neck_scoop":

                    neckvar = "scoop";

                    break;

                case "neck_boat":

                    neckvar = "boat";

                    break;

                case "neck_square":

                    neckvar = "square";

                    break;

                case "neck_offshoulder":

                    neckvar = "offshoulder";

                    break;

                case "neck_oneshoulder":

                    neckvar = "oneshoulder";

                    break;

                case "neck_turtle":

                    neckvar = "turtle";

                    break;

                default:

                    neckvar = string.Empty;

                    break;
            }

            Parameters.variations.neck = neckvar;


        }

        // Sets the Pieces Sleeve Variations.
        public void SetSleeves(string sleeves)
        {

            // Sleeve codes read as percentages of full length, for example three-quarter gives
            // "75" and sleeveless gives "0".
            string sleevesvar = string.Empty;

            switch (sleeves)
            {
                case "sleeves_full":


                    sleevesvar = "100";

                    break;

                case "sleeves_threeforth":


                    sleevesvar = "75";


                    break;

                case "sleeves_short":



                    sleevesvar = "35";


                    break;

                case "sleeves_sleeveless":


                    sleevesvar = "0";

                    break;

                default:


                    sleevesvar = string.Empty;

                    break;
            }

            Parameters.variations.sleeves = sleevesvar;


        }


        // Checks whether any variation is set.
        public bool HasVariation()
        {
            // Only null counts as unset. After any SetLength, SetNeck or SetSleeves call, even one
            // with an unknown key, the field holds at least an empty string, so this returns true.
            if (Parameters.variations.length != null ||
                Parameters.variations.neck != null ||
                Parameters.variations.sleeves != null)

                return true;

            else
                return false;


        }


        // Creates the Cloth and does the Server Request.
        public void Create(Action<ClothCreationResult, ClothCreationParams> callback)
        {
            // hasVariation is worked out again just before each request, so variation edits made
            // after construction are reflected.
            Parameters.hasVariation = HasVariation();

            Debug.Log(HasVariation());

            ClothAPI.Create(Parameters, (result) =>
            {
                // A null result gives null for both callback arguments, so callers cannot see the
                // parameters of a failed request.
                if (result == null)
                {
                    callback.Invoke(null, null);
                    return;
                }


                // The live Parameters instance is passed, so later setter calls on this creator
                // also change what the caller holds.
                callback.Invoke(result, Parameters);

            });
        }


        // Creates the cloth from A Texture.
        public void Create(byte[] textureBytes, Action<ClothCreationResult> callback)
        {
            Parameters.hasVariation = HasVariation();

            Debug.Log("Has variation : " + HasVariation());

            ClothAPI.UploadSelectedTexture(Parameters, textureBytes, (result) =>
            {
                // The raw response text is deserialized here; text that is not valid JSON throws
                // inside the callback instead of returning null. A failed upload hands null on.
                ClothCreationResult clothResult = result == null ? null : JsonConvert.DeserializeObject<ClothCreationResult>(result);

                Debug.Log(clothResult);

                // A null deserialization result, such as a JSON null body, is reported to the
                // caller as null.
                if (clothResult == null)
                {
                    callback.Invoke(null);
                    return;
                }


                callback.Invoke(clothResult);

            });
        }

        // Creates a Clothing from a texture on Where the colors are segmented.
        public void CreateSegmented(byte[] textureBytes, string colorCode, Action<ClothCreationResult> callback)
        {
            Parameters.hasVariation = HasVariation();

            // colorCode picks which segmented colour region of the uploaded texture the server
            // uses.
            ClothAPI.UploadSelectedSegmentedTexture(Parameters, colorCode, textureBytes, (result) =>
            {
                ClothCreationResult clothResult = result == null ? null : JsonConvert.DeserializeObject<ClothCreationResult>(result);

                if (clothResult == null)
                {
                    callback.Invoke(null);
                    return;
                }


                callback.Invoke(clothResult);

            });


        }


    }

}
