/*
 * Ways a garment can be added: uploaded, created, or neither.
 */
namespace Welridor
{
    public enum AddClothMode
    {
        Upload,
        Create,
        None
    }
}
