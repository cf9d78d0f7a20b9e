using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Shows one chat channel's name and, when clicked, asks the scene's ChatGui to display that
/// channel.
/// </summary>
public class ChannelSelector : MonoBehaviour, IPointerClickHandler
{
    #region Public Fields
    
    public string Channel;
    #endregion


    #region Public Methods

    public void SetChannel(string channel)
    {
        this.Channel = channel;
        // Writes to the first Text on this object or its children; one must exist.
        Text t = GetComponentInChildren<Text>();
        t.text = this.Channel;
    }

    #endregion


    #region IPointerClickHandler Implementation

    /// <summary>
    /// Called when a chat channel was selected (clicked).
    /// This does not actually subscribe to the channel but only displays its history.
    /// </summary>
    /// <param name="eventData"></param>
    public void OnPointerClick(PointerEventData eventData)
    {
        // Needs a ChatGui in the scene, since FindObjectOfType returns null otherwise.
        FindObjectOfType<ChatGui>().ShowChannel(Channel);
    }

    #endregion
}
