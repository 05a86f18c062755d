/*
 * Places a RectTransform at an anchored position and scale chosen per aspect ratio in the
 * inspector. Awake sorts the screen's width-to-height ratio into one of four aspect cases and
 * caches the RectTransform. Start then applies the matching pair, which relies on Awake having run
 * first.
 */
using UnityEngine;

public class UIAlignment : MonoBehaviour
{
    [Header("18:9")]
    public Vector3 anchoredPosition_18_9;
    public Vector3 localScale_18_9;

    [Header("16:9")]
    public Vector3 anchoredPosition_16_9;
    public Vector3 localScale_16_9;

    [Header("16:10")]
    public Vector3 anchoredPosition_16_10;
    public Vector3 localScale_16_10;

    [Header("3:2")]
    public Vector3 anchoredPosition_3_2;
    public Vector3 localScale_3_2;

    private Resolutions currentRes;

    RectTransform rectTransform;

    void Awake()
    {
        float x = Screen.width;
        float y = Screen.height;

        // 2160x1080 gives 2.0 (18:9), 1920x1200 gives 1.6 (16:10) and 1620x1080 gives 1.5 (3:2).
        // Mathf.Approximately allows only a tiny tolerance, so 1920x1080 gives 1.7778, misses 1.77
        // and reaches the last branch, which also picks 16:9, as does any unlisted ratio such as
        // 4:3.
        float screenRatio = x / y;

        if(Mathf.Approximately(screenRatio,2))
            currentRes = Resolutions.EIGHTEEN_BY_NINE;
        else if (Mathf.Approximately(screenRatio, 1.77f))
            currentRes = Resolutions.SIXTEEN_BY_NINE;
        else if (Mathf.Approximately(screenRatio, 1.6f))
            currentRes = Resolutions.SIXTEEN_BY_TEN;
        else if (Mathf.Approximately(screenRatio, 1.5f))
            currentRes = Resolutions.THREE_BY_TWO;
        else
            currentRes = Resolutions.SIXTEEN_BY_NINE;
       
        rectTransform = this.GetComponent<RectTransform>();
    }

    // Start is called before the first frame update
    void Start()
    {
        AlignUI();
    }


    void AlignUI()
    {
        switch (currentRes)
        {
            case Resolutions.EIGHTEEN_BY_NINE:
                // A zero x scale marks a ratio left unset in the inspector, so the transform keeps
                // its scene layout instead of collapsing to zero width.
                if (localScale_18_9.x == 0)
                    break;
                // anchoredPosition is a Vector2, so the z of the stored Vector3 is dropped.
                rectTransform.anchoredPosition = anchoredPosition_18_9;
                rectTransform.localScale = localScale_18_9;
                break;
            case Resolutions.SIXTEEN_BY_NINE:
                if (localScale_16_9.x == 0)
                    break;
                rectTransform.anchoredPosition = anchoredPosition_16_9;
                rectTransform.localScale = localScale_16_9;
                break;
            case Resolutions.SIXTEEN_BY_TEN:
                if (localScale_16_10.x == 0)
                    break;
                rectTransform.anchoredPosition = anchoredPosition_16_10;
                rectTransform.localScale = localScale_16_10;
                break;
            case Resolutions.THREE_BY_TWO:
                if (localScale_3_2.x == 0)
                    break;
                rectTransform.anchoredPosition = anchoredPosition_3_2;
                rectTransform.localScale = localScale_3_2;
                break;
            default:
                if (localScale_16_9.x == 0)
                    break;
                rectTransform.anchoredPosition = anchoredPosition_16_9;
                rectTransform.localScale = localScale_16_9;
                break;
        }
       
    }
}
