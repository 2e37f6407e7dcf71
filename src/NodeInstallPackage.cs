/*
 * Tracks npm packages in the NodePackage table and drives their installation through a queue.
 * InstallPackages filters and parses package specs, inserts a row for each spec not yet recorded,
 * and publishes an npm command keyed by the new row id to the "installpackage" topic.
 * InstallSuccess and InstallError record an outcome against such an id. Add and GetNodePackageList
 * are plain insert and listing operations that report through MethodResult.
 */
using Core.DataAccess.Model;
using Core.Framework;
using DotNetty.IQueue;
using Local.Interface;
using Dapper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
namespace Local.Implement
{
    public class NodeInstallPackage : INodeInstallPackage
    {
        IDBFactory iDBFactory;

        IProducter iProducter;
        public NodeInstallPackage(IDBFactory iDBFactory, IProducter producter)
        {
            this.iDBFactory = iDBFactory;
            this.iProducter = producter;
        }
        public MethodResult<int> Add(NodePackage package)
        {
            MethodResult<int> result = new MethodResult<int>();
            using (var conn = iDBFactory.Create())
            {
                try
                {
                    var id = conn.Insert<NodePackage>(package);
                    if (id > 0)
                    {
                        result.IsFinished = true;
                        result.Data = id.Value;
                    }
                    else
                    {
                        result.Discription = "系统异常";
                    }
                }
                catch (Exception ex)
                {
                    result.Discription = ex.Message;
                }
            }
            return result;
        }

        public MethodResult<Pagination> GetNodePackageList(Pagination pagination)
        {
            MethodResult<Pagination> result = new MethodResult<Pagination>();
            using (var conn = iDBFactory.Create())
            {
                try
                {
                    // The whole table is returned regardless of the page and rows fields. Records
                    // comes from a separate count query rather than the loaded rows.
                    var queryData = conn.Query<NodePackage>("select * from [cloud].[NodePackage]");
                    pagination.Data = queryData;
                    pagination.records = conn.RecordCount<NodePackage>();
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

        /// <summary>
        /// Marks the row as not installed, increments its reTryCount and stamps lastReTryTime with
        /// the database clock. Any exception is swallowed, so the caller gets no signal of failure.
        /// </summary>
        public void InstallError(int id)
        {
            using (var conn = iDBFactory.Create())
            {
                try
                {
                    conn.Execute("update [cloud].[NodePackage] set isInstallComplete = 0, reTryCount +=1,lastReTryTime = getdate() where id = @id", new { id = id });
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Sets isInstallComplete and stamps lastReTryTime without touching reTryCount. Like
        /// InstallError, it swallows exceptions and changes nothing when no row has this id.
        /// </summary>
        public void InstallSuccess(int id)
        {
            using (var conn = iDBFactory.Create())
            {
                try
                {
                    conn.Execute("update [cloud].[NodePackage] set isInstallComplete = 1,lastReTryTime = getdate() where id = @id", new { id = id });
                }
                catch (Exception)
                {
                }
            }
        }

        public void InstallPackages(params string[] packages)
        {
            if (packages.Length > 0)
            {
                using ( var conn = iDBFactory.Create())
                {
                    foreach (var item in packages)
                    {
                        // Null entries are skipped without notice. So is any spec containing
                        // characters other than letters, digits and @ / . _ ~ ^ + : -, and so is
                        // an empty string, since the pattern needs at least one character.
                        if (item == null || !Regex.IsMatch(item, @"^[A-Za-z0-9@/._~^+:\-]+$"))
                        {
                            continue;
                        }
                        var packageName = string.Empty;
                        var version = string.Empty;
                        var at = item.IndexOf("@", 1);
                        if (at > -1)
                        {
                            packageName = item.Substring(0, at);
                            version = item.Substring(at + 1);
                        }
                        else
                        {
                            packageName = item;
                        }
                        // The lookup matches the raw spec as well as its parts. A spec already
                        // recorded, whether installed or not, is neither inserted again nor
                        // republished.
                        var data = conn.QueryFirstOrDefault<NodePackage>("select id from [cloud].[NodePackage] where drName= @drName and packageName=@packageName and version=@version",new { drName = item , packageName=packageName , version= version });
                        if (data == null)
                        {
                            var package = new NodePackage();
                            package.drName = item;
                            package.packageName = packageName;
                            package.version=version;
                            package.reTryCount = 0;
                            package.isInstallComplete = false;
                            var id = conn.Insert<NodePackage>(package);
                            if (id > 0)
                            {
                                string command = string.Empty;
                                if (!string.IsNullOrWhiteSpace(package.version))
                                {
                                    command = $"npm i {package.packageName}@npm:{package.packageName}@{package.version}";
                                }
                                else {
                                    command = $"npm i {package.packageName}";
                                }
                                // The new row id travels as the message key and the command as its
                                // value. Only newly inserted rows reach this point.
                                iProducter.PublishAsync("installpackage", new KeyValuePair<string, string>(id.ToString(), command), true);
                            }
                        }
                    }
                }
            }
        }
    }
}
