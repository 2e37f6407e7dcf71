/*
 * Returns a page of Orleans reminder rows. The sort column and direction are cleaned up before
 * they are joined into the ORDER BY text passed to the paging query.
 */
using Core.DataAccess.Model;
using Core.Framework;
using Dapper;
using Local.Interface;
using System;
using System.Linq;
using System.Text.RegularExpressions;
namespace Local.Implement
{
    public class GetReminders : IGetReminders
    {
        IDBFactory iDBFactory;
        public GetReminders(IDBFactory iDBFactory)
        {
            this.iDBFactory = iDBFactory;
        }

        public MethodResult<Pagination> Get(Pagination pagination)
        {
            MethodResult<Pagination> result = new MethodResult<Pagination>();
            using (var conn = iDBFactory.Create())
            {
                try
                {
                    // Only plain identifiers are used as the sort column. A null, blank or
                    // non-identifier sidx falls back to StartTime ascending, discarding any
                    // requested direction.
                    if (string.IsNullOrWhiteSpace(pagination.sidx) || !Regex.IsMatch(pagination.sidx, "^[A-Za-z_][A-Za-z0-9_]*$"))
                    {
                        pagination.sidx = "StartTime";
                        pagination.sord = "asc";
                    }
                    // Direction becomes asc unless it equals desc in any case. For example, sidx
                    // grainId with sord DESC yields the order text grainId DESC.
                    if (!string.Equals(pagination.sord, "desc", StringComparison.OrdinalIgnoreCase))
                    {
                        pagination.sord = "asc";
                    }
                    pagination.Data = conn.GetListPaged<OrleansRemindersTable>(pagination.page, pagination.rows, "", pagination.sidx + " " + pagination.sord).ToList();
                    pagination.records = conn.RecordCount<OrleansRemindersTable>();
                    result.IsFinished = true;
                    result.Data = pagination;

                }
                catch (Exception ex)
                {
                    result.Discription = ex.Message;
                }
            }
            return result;


        }
    }
}
