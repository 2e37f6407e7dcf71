/*
 * Checks the three services against a database in a new temp folder and an in-memory queue. The
 * tests cover storing and listing, reminder sort fallbacks, retry counting, published install
 * commands, and the error text returned when tables are missing. xUnit makes a new JobTests per
 * test, so each test gets its own folder with Schema.sql freshly run and a first id of 1.
 */
using Core.DataAccess.Model;
using Core.Framework;
using Dapper;
using Local.Implement;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

public class JobTests
{
    readonly SqlServerStandIn database = new SqlServerStandIn(Directory.CreateTempSubdirectory().FullName);
    readonly QueueStandIn queue = new QueueStandIn();

    public JobTests()
    {
        using var conn = database.Create();
        conn.Execute(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Schema.sql")));
    }

    /// <summary>
    /// Rows come back in the object-typed Pagination.Data; the cast throws if they are not an
    /// IEnumerable&lt;T&gt;.
    /// </summary>
    static List<T> Rows<T>(MethodResult<Pagination> result) => ((IEnumerable<T>)result.Data.Data).ToList();

    [Fact]
    public void CloudFunctionAddStoresRefusesTheSameModuleNameAndPublishesOnce()
    {
        var functions = new CloudFunction(database, queue);
        var function = new Function { moduleName = "hello", modulePath = "hello.js", scriptContent = "1" };
        Assert.Equal(1, functions.Add(function).Data);
        var again = functions.Add(function);
        Assert.False(again.IsFinished);
        Assert.Equal("已存在当前 moduleName", again.Discription);
        // Only the first Add published, keyed by modulePath with scriptContent as value; Take also
        // empties the topic.
        Assert.Equal(new[] { KeyValuePair.Create("hello.js", "1") }, queue.Take("scriptbudiler"));
    }

    [Fact]
    public void GetFunctionListGivesNameAndStateOfEvery()
    {
        var functions = new CloudFunction(database, queue);
        functions.Add(new Function { moduleName = "a", modulePath = "a.js", isUseState = true });
        functions.Add(new Function { moduleName = "b", modulePath = "b.js" });
        var list = functions.GetFunctionList(new Pagination());
        Assert.Equal(2, list.Data.records);
        // A default Pagination, with page and rows 0, still lists both rows in insert order, and
        // modulePath comes back null or empty.
        Assert.Equal(new[] { "a:True:", "b:False:" }, Rows<Function>(list).Select(f => $"{f.moduleName}:{f.isUseState}:{f.modulePath}"));
    }

    [Fact]
    public void GetRemindersPagesSortsAndFallsBackToStartTimeAsc()
    {
        using (var conn = database.Create())
        {
            // Start times are 3, 2 and 1 minutes past midnight, so StartTime ascending gives r3,
            // r2, r1, the reverse of name order.
            foreach (var (name, minutes) in new[] { ("r1", 3), ("r2", 2), ("r3", 1) })
            {
                conn.Execute("insert into OrleansRemindersTable values ('s', 'g', @name, @start, 1, 0, 0)", new { name, start = DateTime.Today.AddMinutes(minutes) });
            }
        }
        var reminders = new GetReminders(database);
        string Page(int page, int rows, string sidx, string sord)
        {
            var result = reminders.Get(new Pagination { page = page, rows = rows, sidx = sidx, sord = sord });
            Assert.Equal(3, result.Data.records);
            return $"{result.Data.sidx} {result.Data.sord} " + string.Join(",", Rows<OrleansRemindersTable>(result).Select(r => r.ReminderName));
        }
        Assert.Equal("ReminderName DESC r3,r2", Page(1, 2, "ReminderName", "DESC"));
        // An unknown sord becomes asc; names ascending are r1, r2, r3, and page 2 of 2 rows holds
        // only the third, r3.
        Assert.Equal("ReminderName asc r3", Page(2, 2, "ReminderName", "up"));
        // A sidx that is not a plain column name, or a null one, falls back to StartTime and also
        // resets sord to asc, ignoring desc.
        Assert.Equal("StartTime asc r3,r2,r1", Page(1, 3, "ReminderName;drop table x", "desc"));
        Assert.Equal("StartTime asc r3,r2,r1", Page(1, 3, null, "desc"));
    }

    [Fact]
    public void NodePackageAddIsListed()
    {
        var packages = new NodeInstallPackage(database, queue);
        Assert.Equal(1, packages.Add(new NodePackage { drName = "d", packageName = "p", version = "1" }).Data);
        var list = packages.GetNodePackageList(new Pagination());
        Assert.Equal(1, list.Data.records);
        Assert.Equal("d p 1", string.Join(" ", Rows<NodePackage>(list).Select(p => $"{p.drName} {p.packageName} {p.version}")));
    }

    [Fact]
    public void InstallErrorCountsRetriesAndInstallSuccessCompletes()
    {
        var packages = new NodeInstallPackage(database, queue);
        // The row is added as already installed, so the test shows InstallError clears the flag;
        // two errors leave reTryCount at 2.
        var id = packages.Add(new NodePackage { drName = "d", packageName = "p", version = "", isInstallComplete = true }).Data;
        packages.InstallError(id);
        packages.InstallError(id);
        var failed = Rows<NodePackage>(packages.GetNodePackageList(new Pagination())).Single();
        Assert.Equal((false, 2), (failed.isInstallComplete, failed.reTryCount));
        // lastReTryTime only has to lie within a minute of local now.
        Assert.InRange(failed.lastReTryTime.Value, DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        packages.InstallSuccess(id);
        var done = Rows<NodePackage>(packages.GetNodePackageList(new Pagination())).Single();
        Assert.Equal((true, 2), (done.isInstallComplete, done.reTryCount));
    }

    [Fact]
    public void InstallPackagesStoresAndPublishesEachNewValidSpecOnce()
    {
        var packages = new NodeInstallPackage(database, queue);
        // The invalid spec and null are skipped, and the second lodash adds nothing. Each stored
        // spec is published on installpackage keyed by its new id. A versioned spec installs
        // through npm's alias form with its full text as the alias, and a scoped name keeps its
        // leading @.
        packages.InstallPackages("lodash", "not valid!", null, "left-pad@1.3.0", "@types/node@18.0.0");
        packages.InstallPackages("lodash");
        Assert.Equal(new[] { KeyValuePair.Create("1", "npm i lodash"), KeyValuePair.Create("2", "npm i left-pad@npm:left-pad@1.3.0"), KeyValuePair.Create("3", "npm i @types/node@npm:@types/node@18.0.0") }, queue.Take("installpackage"));
        // drName holds the spec as given, and version is empty for a bare name, hence the trailing
        // space after lodash lodash.
        Assert.Equal("lodash lodash ,left-pad@1.3.0 left-pad 1.3.0,@types/node@18.0.0 @types/node 18.0.0", string.Join(",", Rows<NodePackage>(packages.GetNodePackageList(new Pagination())).Select(p => $"{p.drName} {p.packageName} {p.version}")));
    }

    [Fact]
    public void DatabaseErrorEndsInDiscription()
    {
        // No Schema.sql is run here, so every query meets a missing table; the five
        // result-returning calls must put the database error in Discription.
        var empty = new SqlServerStandIn(Directory.CreateTempSubdirectory().FullName);
        var packages = new NodeInstallPackage(empty, queue);
        var results = new[]
        {
            new CloudFunction(empty, queue).Add(new Function()).Discription,
            new CloudFunction(empty, queue).GetFunctionList(new Pagination()).Discription,
            new GetReminders(empty).Get(new Pagination { page = 1, rows = 1 }).Discription,
            packages.Add(new NodePackage()).Discription,
            packages.GetNodePackageList(new Pagination()).Discription,
        };
        Assert.All(results, message => Assert.Contains("no such table", message));
        // There is no assertion: these pass only if the void methods do not throw on the same
        // error.
        packages.InstallError(1);
        packages.InstallSuccess(1);
    }
}
