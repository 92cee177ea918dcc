using System;

namespace Obridor.Studio.Controls
{
    /// <summary>
    /// Carries the data of an EventBuffer tick.
    /// </summary>
    public class EventBufferTickArgs<T> : EventArgs
    {
        public EventBufferTickArgs(T data)
        {
            Data = data;
        }

        public T Data { get; private set; }
    }
}
