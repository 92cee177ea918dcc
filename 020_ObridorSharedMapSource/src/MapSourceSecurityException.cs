/*
 * A security exception that shares the "MapSource" logger. The parameterless constructor logs a
 * fixed text at Fatal level, while the message constructor logs only at Debug level.
 */
using log4net;
using System;

namespace Obridor.Shared.MapSource
{
    [Serializable()]
    public class MapSourceSecurityException : ApplicationException
    {
        private static readonly ILog log = LogManager.GetLogger("MapSource");
        public MapSourceSecurityException()
        {
            string msg = "Map Access Layer Exception. No details provided.";
            MapSourceSecurityException.log.Fatal(msg);
        }
        public MapSourceSecurityException(string message)
            : base(message)
        {
            MapSourceSecurityException.log.DebugFormat("MapSourceSecurityException: {0}", message);
        }
    }
}
