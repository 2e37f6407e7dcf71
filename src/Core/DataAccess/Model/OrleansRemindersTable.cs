/*
 * Row of the reminders table, which has no schema prefix, paged by GetReminders; ServiceId,
 * GrainId and ReminderName name a reminder, StartTime and Period time it.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
namespace Core.DataAccess.Model
{
    [Table("OrleansRemindersTable")]
    public class OrleansRemindersTable
    {
        public string ServiceId { get; set; }
        public string GrainId { get; set; }
        public string ReminderName { get; set; }
        public DateTime StartTime { get; set; }
        public long Period { get; set; }
        public int GrainHash { get; set; }
        public int Version { get; set; }
    }
}
