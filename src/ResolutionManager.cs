/*
 * On start, logs the current screen resolution and copies its width and height into the reference
 * resolution of every CanvasScaler in the list.
 */
using UnityEngine;
using UnityEngine.UI;

public class ResolutionManager : MonoBehaviour
{
    public CanvasScaler[] canvasScalar;

    // Start is called before the first frame update
    void Start()
    {
        Resolution res = Screen.currentResolution;

        Debug.Log("width" + res.width + "height" + res.height);

        foreach (var item in canvasScalar)
        {
            item.referenceResolution = new Vector2(res.width, res.height);
        }
    }
}
