/*
 * Keeps a backup schedule as two parallel lists, where the trigger at index i belongs to the task
 * at index i. Calculate asks each enabled, valid trigger for its next time after a given moment,
 * takes the earliest, and appends every trigger/task pair due at that moment to the caller's
 * lists. Equals compares both lists position by position. The XML methods write all triggers and
 * then all tasks, and read them back by element name in document order, so the index pairing
 * survives a round trip.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace qualelia.HD.Common
{
    public class BackupTaskSchedule : IEquatable<BackupTaskSchedule>
    {
        private readonly List<BackupTask> tasks;
        private readonly List<BackupTrigger> triggers;

        public BackupTaskSchedule()
        {
            tasks = new List<BackupTask>();
            triggers = new List<BackupTrigger>();
        }

        /// <summary>
        /// Takes new list copies, so later changes to the caller's lists do not affect the
        /// schedule, while the trigger and task objects themselves are shared.
        /// </summary>
        public BackupTaskSchedule(List<BackupTrigger> triggers, List<BackupTask> tasks)
        {
            this.tasks = new List<BackupTask>(tasks);
            this.triggers = new List<BackupTrigger>(triggers);
        }

        /// <summary>
        /// Both properties return the live lists, so edits made by callers change the schedule
        /// directly.
        /// </summary>
        public List<BackupTask> Tasks => tasks;

        public List<BackupTrigger> Triggers => triggers;

        public void Clear()
        {
            tasks.Clear();
            triggers.Clear();
        }

        /// <summary>
        /// returns true if there is a valid next calc moment
        /// </summary>
        public bool Calculate(DateTime from, List<BackupTask> calcTasks, 
                                            List<BackupTrigger> calcTriggers, out DateTime calcStamp)
        {
            // MaxValue stands for "no time"; it stays the result when no trigger produces an
            // earlier stamp.
            calcStamp = DateTime.MaxValue;
            var calcStamps = new DateTime[triggers.Count];
            for (var i = 0; i < triggers.Count; i++)
            {
                calcStamps[i] = DateTime.MaxValue;
                // A trigger that throws is treated like a disabled one and keeps MaxValue, so one
                // failing trigger does not stop the others from being evaluated.
                try
                {
                    if (triggers[i].Enabled 
                        && triggers[i].IsValid()
                        && from != DateTime.MaxValue)
                    {
                        calcStamps[i] = triggers[i].Calculate(from);
                    }
                }
                catch
                {
                }
                if (calcStamps[i] < calcStamp) { calcStamp = calcStamps[i]; }
            }
            // Every pair that ties with the minimum is appended; for example, stamps 10:00, 09:00
            // and 09:00 add pairs 1 and 2. The caller's lists are appended to, never cleared.
            for (var i = 0; i < triggers.Count; i++)
            {
                if (calcStamps[i] == calcStamp) {
                    calcTasks.Add(tasks[i]);
                    calcTriggers.Add(triggers[i]);
                }
            }
            return calcStamp != DateTime.MaxValue;
        }

        #region IEquatable<BackupTaskSchedule> Members

        /// <summary>
        /// Order matters, so the same items in another order are unequal; a null other throws
        /// inside the try and yields false.
        /// </summary>
        public bool Equals(BackupTaskSchedule other)
        {
            try
            {
                if (triggers.Count != other.triggers.Count || tasks.Count != other.tasks.Count)
                    return false;
                for (var i = 0; i < triggers.Count; i++)
                    if (!triggers[i].Equals(other.triggers[i]))
                        return false;
                for (var i = 0; i < tasks.Count; i++)
                    if (!tasks[i].Equals(other.tasks[i]))
                        return false;
                return true;
            }
            catch { }
            return false;
        }

        #endregion

        #region xml

        public void SaveToXml(XmlWriter xmlOut, bool outerTag)
        {
            if (outerTag) xmlOut.WriteStartElement("Schedule");
            foreach (BackupTrigger t in triggers)
                t.SaveToXml(xmlOut, true);
            foreach (BackupTask t in tasks)
                t.SaveToXml(xmlOut, true);
            if (outerTag) xmlOut.WriteEndElement();
        }

        public static BackupTaskSchedule LoadFromXml(XmlNode xmlIn, bool outerTag)
        {
            var res = new BackupTaskSchedule();
            if (outerTag)
                xmlIn = xmlIn["Schedule"];
            // Triggers and tasks are collected separately, each in document order, so the n-th
            // Trigger element pairs again with the n-th Task element.
            XmlNodeList nl = xmlIn.SelectNodes("child::Trigger");
            foreach (XmlNode n in nl)
                res.triggers.Add(BackupTrigger.LoadFromXml(n, false));
            nl = xmlIn.SelectNodes("child::Task");
            foreach (XmlNode n in nl)
                res.tasks.Add(BackupTask.LoadFromXml(n, false));
            return res;
        }

        #endregion
    }
}
