// Stand-in for Photon Chat: a client's channels, filled by the chat server stand-in (Deliver).
using System.Collections.Generic;
using System.Linq;

namespace Photon.Chat
{
    public class ChatChannel
    {
        public readonly string Name;
        public readonly List<string> Senders = new List<string>();
        public readonly List<object> Messages = new List<object>();
        public ChatChannel(string name) { Name = name; }
        public void Add(string sender, object message) { Senders.Add(sender); Messages.Add(message); }
        public string ToStringMessages() => string.Join("\n", Senders.Select((s, i) => s + ": " + Messages[i]));
    }

    /// <summary>
    /// Photon's ChatClient needs a listener to construct and gains channels by subscribing; here
    /// Deliver alone creates them.
    /// </summary>
    public class ChatClient
    {
        readonly Dictionary<string, ChatChannel> channels = new Dictionary<string, ChatChannel>();

        public bool TryGetChannel(string channelName, out ChatChannel channel) => channels.TryGetValue(channelName, out channel);

        public void Deliver(string channelName, string sender, object message)
        {
            if (!channels.TryGetValue(channelName, out var c)) channels[channelName] = c = new ChatChannel(channelName);
            c.Add(sender, message);
        }
    }
}
