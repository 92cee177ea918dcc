/*
 * An exception for map source failures that logs itself at Fatal level to the "MapSource" logger
 * from its parameterless, message and message-with-inner constructors. The parameterless one logs
 * a fixed text but passes no message to the base. The serialization constructor logs nothing.
 */
using log4net;
using System;
using System.Runtime.Serialization;

namespace Obridor.Shared.MapSource
{
    [Serializable()]
    public class MapSourceException : ApplicationException
    {
        private static readonly log4net.ILog log = LogManager.GetLogger("MapSource");

        public MapSourceException()
        {
            string msg = "Map Access Layer Exception. No details provided.";
            MapSourceException.log.Fatal(msg); 
        }

        public MapSourceException(string message)
            : base(message)
        {
            MapSourceException.log.Fatal(message); 
        }

        public MapSourceException(string message, Exception inner)
            : base(message, inner)
        {
            MapSourceException.log.Fatal(message, inner); 
        }

        protected MapSourceException(SerializationInfo info, StreamingContext cxt)
            : base(info, cxt)
        {
        }
    }
}
