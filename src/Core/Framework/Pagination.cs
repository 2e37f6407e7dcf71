/*
 * Paging request and reply: page, rows, sidx and sord go in; the total comes back in records and
 * the rows in Data.
 */
namespace Core.Framework
{
    public class Pagination
    {
        public int page { get; set; }
        public int rows { get; set; }
        public string sidx { get; set; }
        public string sord { get; set; }
        public int records { get; set; }
        public object Data { get; set; }
    }
}
