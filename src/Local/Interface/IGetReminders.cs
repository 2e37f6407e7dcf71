/*
 * Lists reminder rows a page at a time, sorted as the request asks.
 */
using Core.Framework;
namespace Local.Interface
{
    public interface IGetReminders
    {
        MethodResult<Pagination> Get(Pagination pagination);
    }
}
