/*
 * Shows a randomly chosen tip on a timer and animates dots after a "Loading" label. Update picks a
 * tip every timeBetweenNextTip seconds, and each pick restarts the one dot chain tracked in
 * writeCo, so only one chain writes the label at a time. Open and Close only toggle the panel
 * object.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class TipsLoadingPanel : MonoBehaviour
{
    public static TipsLoadingPanel Instance
    {
        get
        {
            // Searches the scene on every access instead of reusing the stored field, and returns
            // null when there is no panel.
            instance = FindObjectOfType<TipsLoadingPanel>();

            if (instance != null)
            {
                return instance;
            }
            else
            {
                return null;
            }
        }
    }

    public string[] Tips;
    public Text tipText;
    public Text loadingText;
    public float timeBetweenNextTip = 10.0f;
    private float nextTipTime = 0.0f;
    private static TipsLoadingPanel instance;
    private string dots = "...";
    private Coroutine writeCo;
    [SerializeField] GameObject TipPanelGo;

    [ContextMenu("Open")]
    public void Open()
    {
        TipPanelGo.SetActive(true);
    }

    [ContextMenu("Close")]
    public void Close()
    {
        TipPanelGo.SetActive(false);
    }

    void Update()
    {
        // nextTipTime starts at zero, so the first frame with Time.time above zero shows a tip at
        // once.
        if (Time.time > nextTipTime)
        {
            nextTipTime = Time.time + timeBetweenNextTip;
            ShowRandomTip();
        }
    }

    void ShowRandomTip()
    {
        // The int overload of Random.Range excludes its upper bound, so the index runs from 0 to
        // Tips.Length - 1.
        StartCoroutine(SetTextCo(Tips[Random.Range(0, Tips.Length)]));
    }

    IEnumerator SetTextCo(string tip)
    {
        if (tip != null)
        {
            tipText.text = tip;
            tipText.color = new Color(1, 1, 1, 0);
            // Lerp with t = 1 returns white, so the tip appears fully opaque at once.
            tipText.color = Color.Lerp(new Color(1, 1, 1, 0), Color.white, 1f);

            // On the first tip writeCo is null, so the dots append to the label's current text
            // without the reset to "Loading".
            if (writeCo != null)
            {
                StopCoroutine(writeCo);
                loadingText.text = "Loading";
            }
            writeCo = StartCoroutine(PlayWriteAnimation());
        }

        yield return null;
    }

    IEnumerator PlayWriteAnimation()
    {
        foreach (char letter in dots)
        {
            loadingText.text += letter;
            yield return new WaitForSeconds(.2f);  // time between
        }

        // Restarts itself without end. The newest link is kept, so the next tip restarts this one
        // chain instead of starting another.
        loadingText.text = "Loading";
        writeCo = StartCoroutine(PlayWriteAnimation());
    }
}
