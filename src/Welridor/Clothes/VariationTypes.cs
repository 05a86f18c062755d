/*
 * Aspects of a garment's cut that can vary.
 */
namespace Welridor.Clothes
{
    public enum VariationTypes
    {
        Sleeve,
        Neck,
        Length
    }
}
