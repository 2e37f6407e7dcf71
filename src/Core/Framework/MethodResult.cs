/*
 * Call result: a success flag, a value, and a message that carries the error text on failure.
 */
namespace Core.Framework
{
    public class MethodResult<T>
    {
        public bool IsFinished { get; set; }
        public T Data { get; set; }
        public string Discription { get; set; }
    }
}
