/*
 * Runs each service once against a database in a new temp folder and an in-memory queue, printing
 * each result as JSON. Schema.sql and two reminder rows must go in first. The package calls then
 * run Add, InstallError, InstallSuccess, InstallPackages, so the two listings show the row failed
 * and then installed. Both queue topics are drained last.
 */
using Core.DataAccess.Model;
using Core.Framework;
using Dapper;
using Local.Implement;
using System;
using System.IO;
using System.Text.Encodings.Web;
using System.Text.Json;

var database = new SqlServerStandIn(Directory.CreateTempSubdirectory().FullName);
var queue = new QueueStandIn();
using (var conn = database.Create())
{
    conn.Execute(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Schema.sql")));
    // Dapper runs this once per array element, so two rows go in; the values are positional,
    // following the table's column order.
    conn.Execute("insert into OrleansRemindersTable values ('service', @GrainId, @ReminderName, @StartTime, 60000, 0, 0)", new[]
    {
        new { GrainId = "grain-1", ReminderName = "cleanup", StartTime = DateTime.Now.AddMinutes(5) },
        new { GrainId = "grain-2", ReminderName = "report", StartTime = DateTime.Now },
    });
}
var functions = new CloudFunction(database, queue);
var reminders = new GetReminders(database);
var packages = new NodeInstallPackage(database, queue);
var function = new Function { moduleName = "hello", modulePath = "functions/hello.js", scriptContent = "module.exports = () => 'hello';", isUseState = true };
Print("CloudFunction.Add", functions.Add(function));
// Same moduleName again: the tests expect IsFinished false, the duplicate message and no second
// publish.
Print("CloudFunction.Add, the same moduleName again", functions.Add(function));
Print("CloudFunction.GetFunctionList", functions.GetFunctionList(new Pagination()));
Print("GetReminders.Get", reminders.Get(new Pagination { page = 1, rows = 10, sidx = "StartTime", sord = "desc" }));
var added = packages.Add(new NodePackage { drName = "left-pad", packageName = "left-pad", version = "" });
Print("NodeInstallPackage.Add", added);
packages.InstallError(added.Data);
Print("NodeInstallPackage.GetNodePackageList after InstallError", packages.GetNodePackageList(new Pagination()));
packages.InstallSuccess(added.Data);
packages.InstallPackages("lodash", "express@4.18.2", "not a spec!", null);
Print("NodeInstallPackage.GetNodePackageList after InstallSuccess and InstallPackages", packages.GetNodePackageList(new Pagination()));
Print("published on scriptbudiler", queue.Take("scriptbudiler"));
Print("published on installpackage", queue.Take("installpackage"));

static void Print(string job, object result)
{
    // Relaxed escaping prints non-ASCII text, such as the duplicate message, as is.
    Console.WriteLine($"{job}: {JsonSerializer.Serialize(result, new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping })}");
}
