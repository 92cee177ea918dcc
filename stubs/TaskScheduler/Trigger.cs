// Stand-in for the Windows Task Scheduler: the daily and weekly triggers the Obridor code sets up,
// their text and the next start time they give.
using System;
using System.Xml;
using System.Xml.Linq;

namespace Microsoft.Win32.TaskScheduler
{
    public abstract class Trigger
    {
        public DateTime StartBoundary { get; set; } = DateTime.Now;

        internal abstract DateTime NextStart(DateTime after);

        internal abstract XElement ToXml();

        internal static Trigger FromXml(XElement x)
        {
            Trigger t = x.Name == "DailyTrigger"
                ? new DailyTrigger((short)(int)x.Element("DaysInterval"))
                : (Trigger)new WeeklyTrigger((DaysOfTheWeek)Enum.Parse(typeof(DaysOfTheWeek), (string)x.Element("DaysOfWeek")), (short)(int)x.Element("WeeksInterval"));
            t.StartBoundary = XmlConvert.ToDateTime((string)x.Element("StartBoundary"), XmlDateTimeSerializationMode.Local);
            return t;
        }

        protected XElement Xml(string name, params object[] content) =>
            new XElement(name, new XElement("StartBoundary", XmlConvert.ToString(StartBoundary, XmlDateTimeSerializationMode.Local)), content);
    }

    public sealed class DailyTrigger : Trigger
    {
        public DailyTrigger(short daysInterval = 1)
        {
            DaysInterval = daysInterval;
        }

        public short DaysInterval { get; set; }

        internal override DateTime NextStart(DateTime after)
        {
            DateTime next = StartBoundary;
            while (next < after) next = next.AddDays(DaysInterval);
            return next;
        }

        /// <summary>
        /// This trigger is written as a DailyTrigger element, and the weekly one as WeeklyTrigger.
        /// The Task Scheduler schema writes both as a CalendarTrigger holding ScheduleByDay or
        /// ScheduleByWeek.
        /// </summary>
        internal override XElement ToXml() => Xml("DailyTrigger", new XElement("DaysInterval", DaysInterval));

        public override string ToString() =>
            $"At {StartBoundary:t} " + (DaysInterval == 1 ? "every day" : $"every {DaysInterval} days");
    }

    public sealed class WeeklyTrigger : Trigger
    {
        public WeeklyTrigger(DaysOfTheWeek daysOfWeek = DaysOfTheWeek.Sunday, short weeksInterval = 1)
        {
            DaysOfWeek = daysOfWeek;
            WeeksInterval = weeksInterval;
        }

        public DaysOfTheWeek DaysOfWeek { get; set; }

        public short WeeksInterval { get; set; }

        internal override DateTime NextStart(DateTime after)
        {
            if ((DaysOfWeek & DaysOfTheWeek.AllDays) == 0) return DateTime.MaxValue;
            // Day by day from the start; weeks are counted from the start's week.
            for (DateTime next = StartBoundary; ; next = next.AddDays(1))
            {
                bool dayMatches = (DaysOfWeek & (DaysOfTheWeek)(1 << (int)next.DayOfWeek)) != 0;
                bool weekMatches = ((next.Date - StartBoundary.Date).Days / 7) % WeeksInterval == 0;
                if (next >= after && dayMatches && weekMatches) return next;
            }
        }

        internal override XElement ToXml() =>
            Xml("WeeklyTrigger", new XElement("DaysOfWeek", DaysOfWeek), new XElement("WeeksInterval", WeeksInterval));

        public override string ToString() =>
            $"At {StartBoundary:t} every {DaysOfWeek} of " + (WeeksInterval == 1 ? "every week" : $"every {WeeksInterval} weeks") + $", starting {StartBoundary:d}";
    }
}
