/*
 * Row of cloud.NodePackage: a package installed under drName, with a done flag, the count of
 * failed installs and when the last one failed.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
namespace Core.DataAccess.Model
{
    [Table("NodePackage", Schema = "cloud")]
    public class NodePackage
    {
        public int id { get; set; }
        public string drName { get; set; }
        public string packageName { get; set; }
        public string version { get; set; }
        public bool isInstallComplete { get; set; }
        public int reTryCount { get; set; }
        public DateTime? lastReTryTime { get; set; }
    }
}
