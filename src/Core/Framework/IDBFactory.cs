/*
 * Makes a database connection; every caller shown wraps each one in a using block.
 */
using System.Data;
namespace Core.Framework
{
    public interface IDBFactory
    {
        IDbConnection Create();
    }
}
