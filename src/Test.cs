/*
 * Editor context-menu check that fetches the current user's neck texture by email and shows it in
 * the RawImage.
 */
using UnityEngine;
using UnityEngine.UI;
using Welridor;
using Welridor.Avatar;
using Ionic.Zip;

public class Test : MonoBehaviour
{
    public RawImage image;

    [ContextMenu("test")]
    public void testPhysique()
    {
        AssetFetcher.FetchNeckTexture(User.Current.email, (res) =>
        {
            if(res != null)
            image.texture = res;
        });
        return;
    }
}
