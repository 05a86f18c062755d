namespace Welridor
{
    /// <summary>
    /// The canvas sorting order of the FTUE layer (LayerSorting puts the FTUE popups there);
    /// FTUEElement lifts a highlighted element one above it.
    /// </summary>
    public static class FTUEConfig
    {
        public static int sortingOrder = 1;
    }
}
