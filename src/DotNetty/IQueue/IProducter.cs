/*
 * Publishes one key and value message on a named topic, returned as a Task.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
namespace DotNetty.IQueue
{
    public interface IProducter
    {
        Task PublishAsync(string topic, KeyValuePair<string, string> message, bool persistent);
    }
}
