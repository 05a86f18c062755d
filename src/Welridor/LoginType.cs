/*
 * Sign-in methods; AWS is the only one defined.
 */
namespace Welridor
{
    public enum LoginType
    {
        AWS
    }
}
