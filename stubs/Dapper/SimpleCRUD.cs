// Stand-in for Dapper.SimpleCRUD, which is not served here: the three extension calls that the
// services make, as SQL Server statements built from the type's [Table] and public properties.
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data;
using System.Linq;
using System.Reflection;
namespace Dapper
{
    public static class SimpleCRUD
    {
        /// <summary>
        /// A type with no [Table] attribute fails here with a null reference, unlike SimpleCRUD,
        /// which falls back to the class name.
        /// </summary>
        static string Table<T>()
        {
            var table = typeof(T).GetCustomAttribute<TableAttribute>();
            return (table.Schema == null ? "" : $"[{table.Schema}].") + $"[{table.Name}]";
        }

        public static int? Insert<T>(this IDbConnection connection, T entity)
        {
            var columns = typeof(T).GetProperties().Select(p => p.Name).Where(n => !n.Equals("id", StringComparison.OrdinalIgnoreCase)).ToList();
            return connection.ExecuteScalar<int?>($"insert into {Table<T>()} ({string.Join(",", columns)}) values (@{string.Join(",@", columns)}); select scope_identity()", entity);
        }

        public static IEnumerable<T> GetListPaged<T>(this IDbConnection connection, int pageNumber, int rowsPerPage, string conditions, string orderby)
        {
            return connection.Query<T>($"select * from (select row_number() over(order by {orderby}) as PagedNumber, * from {Table<T>()} {conditions}) as u where PagedNumber between (@pageNumber - 1) * @rowsPerPage + 1 and @pageNumber * @rowsPerPage", new { pageNumber, rowsPerPage });
        }

        public static int RecordCount<T>(this IDbConnection connection)
        {
            return connection.ExecuteScalar<int>($"select count(1) from {Table<T>()}");
        }
    }
}
