/*
 * Row of cloud.Function: a script module's name, which Add refuses to repeat, plus its path, its
 * source text and a state flag.
 */
using System.ComponentModel.DataAnnotations.Schema;
namespace Core.DataAccess.Model
{
    [Table("Function", Schema = "cloud")]
    public class Function
    {
        public int id { get; set; }
        public string moduleName { get; set; }
        public string modulePath { get; set; }
        public string scriptContent { get; set; }
        public bool isUseState { get; set; }
    }
}
