// The chat window: shows the messages of the channel that a ChannelSelector picks.
using Photon.Chat;
using UnityEngine;
using UnityEngine.UI;

public class ChatGui : MonoBehaviour
{
    #region Public Fields

    public ChatClient chatClient;

    public Text CurrentChannelText;

    #endregion


    #region MonoBehaviour Methods

    public void Awake()
    {
        // chatClient exists only once Awake has run; Program's chat command reaches it through
        // this field to deliver messages.
        this.chatClient = new ChatClient();
    }

    #endregion


    #region Public Methods

    public void ShowChannel(string channelName)
    {
        ChatChannel channel;
        // An empty name, or one the client holds no channel for, only logs and leaves the shown
        // text unchanged.
        if (string.IsNullOrEmpty(channelName) || !this.chatClient.TryGetChannel(channelName, out channel))
        {
            Debug.Log("ShowChannel failed to find channel: " + channelName);
            return;
        }

        this.CurrentChannelText.text = channel.ToStringMessages();
    }

    #endregion
}
