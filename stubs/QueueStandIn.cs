// Message queue stand-in (the queue server can't be had here): keeps each topic's messages in
// memory, in order, for a reader to take.
using DotNetty.IQueue;
using System.Collections.Generic;
using System.Threading.Tasks;

public class QueueStandIn : IProducter
{
    readonly Dictionary<string, List<KeyValuePair<string, string>>> topics = new();

    public Task PublishAsync(string topic, KeyValuePair<string, string> message, bool persistent)
    {
        if (!topics.TryGetValue(topic, out var messages))
        {
            topics[topic] = messages = new List<KeyValuePair<string, string>>();
        }
        messages.Add(message);
        return Task.CompletedTask;
    }

    public List<KeyValuePair<string, string>> Take(string topic)
    {
        topics.Remove(topic, out var messages);
        return messages ?? new List<KeyValuePair<string, string>>();
    }
}
