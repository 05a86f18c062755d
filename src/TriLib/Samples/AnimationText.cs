using TriLib;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TriLib.Samples
{
    /// <summary>
    /// An animation text used in the Asset Loader window.
    /// </summary>
    public class AnimationText : MonoBehaviour, ISelectHandler
    {
        /// <summary>
        /// Gets or sets the text of this component text.
        /// </summary>
        public string Text
        {
            get
            {
                // A UnityEngine.UI.Text must sit on the same GameObject. It is looked up on every
                // access.
                return GetComponent<Text>().text;
            }
            set
            {
                GetComponent<Text>().text = value;
            }
        }

        /// <summary>
        /// On a UI selection event handler.
        /// </summary>
        /// <param name="eventData">The event data</param>
        public void OnSelect(UnityEngine.EventSystems.BaseEventData eventData)
        {
            // The displayed label is exactly what the window receives. Changing the label text
            // changes what gets handled.
            AssetLoaderWindow.Instance.HandleEvent(Text);
        }
    }
}
