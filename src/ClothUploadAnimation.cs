/*
 * Shows a "Generating Your Avatar" label with dots typed after it, over and over, from Open until
 * Close sets the completion flag.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
public class ClothUploadAnimation : MonoBehaviour
{
    public Text text;
    public GameObject prefab;
    private string dots = "...";
    private bool isCompleted;
    private Color textColor = Color.white;   // white 100%
    public void Open()
    {
        prefab.SetActive(true);
        text.color = textColor;
        isCompleted = false;
        StartCoroutine(OpenCo());
    }

    public void Close()
    {
        isCompleted = true;
        prefab.SetActive(false);
    }

    IEnumerator OpenCo()
    {
        // Close only sets the flag, so the loop ends after its current wait and one last label
        // write. Dots land at 0, 0.2 and 0.4 s, and the reset at 0.5 s clears them before the next
        // pass starts.
        while (!isCompleted)
        {
            StartCoroutine(PlayWriteAnimation());

            yield return new WaitForSeconds(0.5f);

            text.text = "Generating Your Avatar";
        }
    }

    IEnumerator PlayWriteAnimation()
    {
        foreach (char letter in dots)
        {
            text.text += letter;
            yield return new WaitForSeconds(.2f);  // time between
        }
    }
}
