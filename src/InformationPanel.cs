/*
 * Steps through the infos strings one click at a time. Open resets the panel and puts the first
 * string in the fixed text object. Each later click spawns a new copy of textPrefab under
 * parentTransform for the next string, so earlier steps stay visible. The last string switches the
 * button to the done sprite, and the click after that raises onDone. stop clears the spawned
 * copies and keeps the original text.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using UnityEngine;
using UnityEngine.UI;

public class InformationPanel : MonoBehaviour
{
    public string[] infos;
    public GameObject textPrefab;
    public GameObject text;
    public Button button;
    /// <summary>
    /// Index of the string shown last; Open resets it to 0 and each OnClick increments it before
    /// choosing a branch.
    /// </summary>
    private int currentIndex;
    public Sprite nextButtonImage;
    public Sprite doneButtonImage;
    public Transform parentTransform;

    private void Start()
    {
        button.onClick.AddListener(() =>
        {
            OnClick();
        });
    }

    [ContextMenu("open")]
    public void Open()
    {
        this.gameObject.SetActive(true);
        text.GetComponent<Text>().text = infos[0];
        button.GetComponent<Image>().sprite = nextButtonImage;
        currentIndex = 0;
    }

    public void OnClick()
    {
        // The copy is spawned before the index is checked, so the click that raises onDone also
        // adds one.
        var go = Instantiate(textPrefab, parentTransform);
        currentIndex++;
        // With three strings: the first click gives index 1 (< 2) and shows infos[1]; the second
        // gives 2, shows infos[2] with the done sprite; the third gives 3 and raises onDone.
        if (currentIndex < infos.Length-1)
        {
            go.GetComponentInChildren<Text>().text = infos[currentIndex];
            button.GetComponent<Image>().sprite = nextButtonImage;
            Debug.Log(currentIndex);
            Debug.Log(infos.Length);
        }
        else if (currentIndex == infos.Length-1)
        {
            go.GetComponentInChildren<Text>().text = infos[infos.Length - 1];
            button.GetComponent<Image>().sprite = doneButtonImage;
        }

      
        else if(currentIndex == infos.Length)
        {
            Debug.Log("asd" + currentIndex);
            onDone();
        }
    }

    public event Action onDone;

    public void stop()
    {      
        // Every child of parentTransform except the original text object is destroyed.
        foreach (Transform child in parentTransform)
        {
            if (child != text.transform)
            {
                Destroy(child.gameObject);
            }
        }
    }
}
