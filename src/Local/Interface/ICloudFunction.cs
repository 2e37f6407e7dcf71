/*
 * Adds a cloud function, returning its new id, and lists functions a page at a time.
 */
using Core.DataAccess.Model;
using Core.Framework;
namespace Local.Interface
{
    public interface ICloudFunction
    {
        MethodResult<int> Add(Function function);
        MethodResult<Pagination> GetFunctionList(Pagination pagination);
    }
}
