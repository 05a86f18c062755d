namespace Welridor.Avatar
{
    /// <summary>
    /// Member names are the material names the app and server use; Parser parses them as written.
    /// </summary>
    public enum AvatarClothMaterial
    {
        silk,
        cotton,
        wool,
        denim,
        fur,
        leather,
        polyester,
        velvet,
        satin
    }
}
