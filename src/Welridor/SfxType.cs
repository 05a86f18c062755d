namespace Welridor
{
    /// <summary>
    /// Indices into AudioManager's clip list for PlaySfx.
    /// </summary>
    public static class SfxType
    {
        public const int ClickButton = 0;
        public const int ItemEquipped = 1;
        public const int ShoesEquipped = 2;
        public const int PurchaseComplete = 4;
    }
}
