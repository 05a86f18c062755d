/*
 * Wearable item categories, with arms and hands split by side; ItemManager keys the backdrop as
 * UNKNOWN.
 */
namespace Welridor.Avatar
{
    public enum AvatarClothType
    {
        Tops,
        Bottoms,
        Outerwear,
        OnePiece,
        Hair,
        Shoes,
        Handbag,
        Head,
        Neck,
        Arm_left,
        Arm_right,
        Hands_left,
        Hands_right,
        UNKNOWN
    }
}
