/*
 * Stores cloud function records through connections from the injected factory and, after a
 * successful insert, queues the function's script for building by publishing its module path and
 * script content to the "scriptbudiler" topic. Each method opens and disposes its own connection.
 * Each reports through a MethodResult whose IsFinished is set only on success and whose
 * Discription carries the error text otherwise.
 */
using Core.DataAccess.Model;
using Core.Framework;
using DotNetty.IQueue;
using Local.Interface;
using Dapper;
using System;
using System.Collections.Generic;
using System.Linq;
namespace Local.Implement
{
    public class CloudFunction : ICloudFunction
    {
        IDBFactory iDBFactory;
        IProducter iProducter;
        public CloudFunction(IDBFactory iDBFactory, IProducter producter)
        {
            this.iDBFactory = iDBFactory;
            this.iProducter = producter;
        }

        public MethodResult<int> Add(Function function)
        {
            MethodResult<int> result = new MethodResult<int>();
            using (var conn = iDBFactory.Create())
            {
                try
                {
                    // A missing row yields null, so null?.id > 0 is false and the insert proceeds.
                    // Any matching row with a positive id blocks a second function with the same
                    // moduleName.
                    var hasData = conn.QueryFirstOrDefault<Function>("select id from [cloud].[Function] where moduleName = @moduleName", new { moduleName = function.moduleName });
                    if (hasData?.id > 0)
                    {
                        result.Discription = "已存在当前 moduleName";
                        return result;
                    }
                    // Insert returns a nullable key. A null or non-positive value fails the check
                    // below, so nothing is published and the generic error text is set.
                    var id = conn.Insert<Function>(function);
                    if (id > 0)
                    {
                        result.IsFinished = true;
                        result.Data = id.Value;
                        iProducter.PublishAsync("scriptbudiler", new KeyValuePair<string, string>(function.modulePath, function.scriptContent), true);
                    }
                    else {
                        result.Discription = "系统异常.";
                    }
                }
                catch (Exception ex)
                {
                    result.Discription = ex.Message;
                }
            }
            return result;
        }

        public MethodResult<Pagination> GetFunctionList(Pagination pagination)
        {
            MethodResult<Pagination> result = new MethodResult<Pagination>();
            using (var conn = iDBFactory.Create())
            {
                try
                {
                    // Only moduleName and isUseState are loaded. All rows are returned whatever
                    // the page settings, and records is the count of those rows.
                    var queryData = conn.Query<Function>("select moduleName,isUseState from [cloud].[Function]");
                    pagination.records = queryData.Count();
                    pagination.Data = queryData;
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
