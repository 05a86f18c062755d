namespace Welridor
{
    public static class FreeAssetUtility
    {
        /// <summary>
        /// The hairs every user has without buying: the default style of each gender.
        /// </summary>
        public static string[] GetHairs()
        {
            return new[] { "female_hair_longlayeredbob", "male_hair_sidepart" };
        }
    }
}
