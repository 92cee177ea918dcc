using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Obridor.Shared.Core
{
    /// <summary>
    /// A stopwatch for the timing logs: the whole run (Start, Stop, Elapsed) and named intervals
    /// (StartInterval, GetIntervalTimespan, RemoveInterval) measured from their own start.
    /// </summary>
    public class HighResolutionTimer
    {
        public enum UnitsEnum { Seconds, Milliseconds }

        private readonly Stopwatch _watch = new Stopwatch();
        private readonly Dictionary<string, TimeSpan> _intervals = new Dictionary<string, TimeSpan>();

        public void Start() { _watch.Start(); }

        public void Stop() { _watch.Stop(); }

        public TimeSpan Elapsed { get { return _watch.Elapsed; } }

        public void StartInterval(string name)
        {
            if (!_watch.IsRunning) _watch.Start();
            _intervals[name] = _watch.Elapsed;
        }

        /// <summary>The time since StartInterval(name); since Start where no such interval was started.</summary>
        public TimeSpan GetIntervalTimespan(string name)
        {
            TimeSpan start;
            return _intervals.TryGetValue(name, out start) ? _watch.Elapsed - start : _watch.Elapsed;
        }

        public void RemoveInterval(string name) { _intervals.Remove(name); }

        public override string ToString() { return ToString(Elapsed); }

        public static string ToString(TimeSpan span) { return ToString(span, UnitsEnum.Seconds); }

        public static string ToString(TimeSpan span, UnitsEnum units)
        {
            if (units == UnitsEnum.Milliseconds)
                return span.TotalMilliseconds.ToString("0.###") + " ms";
            return span.TotalSeconds.ToString("0.###") + " s";
        }
    }
}
