namespace Welridor.Avatar
{
    /// <summary>
    /// Ordered from smallest to largest; SizeCalculator picks the largest by value.
    /// </summary>
    public enum ClothSize
    {
        S,
        M,
        L,
        XL,
        XXL
    }
}
