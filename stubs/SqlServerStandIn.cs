// SQL Server stand-in (SQL Server can't be had here): one folder of SQLite files, main.db and one
// file a schema, attached on each Open. Each command's T-SQL is rewritten for SQLite, just for the
// constructs that the project's SQL and Schema.sql use. Connections are not pooled, as a pooled
// one keeps its attachments.
using Core.Framework;
using Dapper;
using Microsoft.Data.Sqlite;
using System.Data;
using System.IO;
using System.Text.RegularExpressions;

public class SqlServerStandIn : IDBFactory
{
    readonly string folder;

    public SqlServerStandIn(string folder)
    {
        this.folder = folder;
    }

    public IDbConnection Create()
    {
        return new Connection($"Data Source={Path.Combine(folder, "main.db")};Pooling=False");
    }

    class Connection : SqliteConnection
    {
        public Connection(string connectionString) : base(connectionString) { }

        public override void Open()
        {
            base.Open();
            foreach (var file in Directory.GetFiles(Path.GetDirectoryName(DataSource), "*.schema"))
            {
                this.Execute($"attach @file as {Path.GetFileNameWithoutExtension(file)}", new { file });
            }
        }

        public override SqliteCommand CreateCommand()
        {
            return new Command { Connection = this };
        }
    }

    class Command : SqliteCommand
    {
        static readonly (string tsql, string sqlite)[] rewrites =
        {
            (@"^\s*GO\s*$", ";"),
            (@"CREATE SCHEMA (\w+)", "attach @folder || '/$1.schema' as $1"),
            (@"INT IDENTITY\(1,1\)", "INTEGER"),
            (@"NVARCHAR\(MAX\)", "TEXT"),
            (@"(\w+)\s*\+=\s*", "$1 = $1 + "),
            (@"getdate\(\)", "datetime('now', 'localtime')"),
            (@"scope_identity\(\)", "last_insert_rowid()"),
        };

        public override string CommandText
        {
            get => base.CommandText;
            set
            {
                foreach (var (tsql, sqlite) in rewrites)
                {
                    value = Regex.Replace(value, tsql, sqlite, RegexOptions.IgnoreCase | RegexOptions.Multiline);
                }
                if (value.Contains("@folder"))
                {
                    Parameters.AddWithValue("@folder", Path.GetDirectoryName(Connection.DataSource));
                }
                base.CommandText = value;
            }
        }
    }
}
