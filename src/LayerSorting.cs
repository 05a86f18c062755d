/*
 * Gives this object a Canvas with its own sorting order so it draws above the rest of the UI,
 * using the order read from FTUEConfig. Call Enable before Open so that order is applied. Disable
 * resets the stored order and removes the Canvas.
 */
using UnityEngine;
//sorts FTUE popup layers in front
public class LayerSorting : MonoBehaviour
{
    private Canvas canvas;

    private int FTUESortingOrder;

    private bool isSortable;
    public void Open()
    {
        // If sortable, just change the sorting order, else add
        // another Canvas component.
        canvas = gameObject.GetComponent<Canvas>();
        if (canvas == null)
            canvas = gameObject.AddComponent<Canvas>();
        canvas.overrideSorting = true;
        isSortable = canvas.overrideSorting;
        Debug.Log(isSortable);
        if (isSortable)
        {
            canvas.sortingOrder = FTUESortingOrder;
        }
        else
        {        
            gameObject.AddComponent<Canvas>();
        }
    }
    public void Enable()
    {
        // Copies the shared FTUE order. Until this runs the stored order is 0, so Open would apply
        // 0.
        FTUESortingOrder = Welridor.FTUEConfig.sortingOrder;
    }
    public void Disable()
    {
        FTUESortingOrder = 0;
        Destroy(gameObject.GetComponent<Canvas>());
        canvas.enabled = false;
    }
    
}
