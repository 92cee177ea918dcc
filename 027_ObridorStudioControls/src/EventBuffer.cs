using System;
using System.Windows.Forms;

namespace Obridor.Studio.Controls
{
    /// <summary>
    /// Throttles bursts. The first Fire raises Tick at once. If further calls come within Interval
    /// of each other, one trailing Tick carrying Data follows after they stop.
    /// </summary>
    public class EventBuffer<T>
    {
        public delegate void EventBufferTickHandler(object sender, EventBufferTickArgs<T> e);

        public event EventBufferTickHandler Tick;
        private System.Timers.Timer timer = new System.Timers.Timer();
        private bool ignoreFirst = true;
        private object sender;//just pass on the sender of the tick event to the subscriber

        public EventBuffer(object sender)
        {
            this.sender = sender;
            this.timer.Interval = 500;
            this.timer.Elapsed += new System.Timers.ElapsedEventHandler(this.Timer_Elapsed);
        }

        /// <summary>
        /// The data argument is used only for the leading Tick. The trailing Tick sends the Data
        /// property, so callers set Data before calling.
        /// </summary>
        public void Fire(T data)
        {
            if (!this.timer.Enabled)
            {
                //fire the event for the first time this method is called:
                this.ignoreFirst = true;
                this.timer.Enabled = true;
                if (this.Tick != null)
                    this.Tick(this.sender, new EventBufferTickArgs<T>(data));//send the event because lots of syncronised events might end up firing off before the first one
            }
            else
            {
                //stop the timer from firing an event:
                this.timer.Enabled = false;
                //fire the timer event if this is the first call to change the timer interval
                if (this.ignoreFirst == true)
                {
                    // A second call inside the window clears the flag, which arms the trailing
                    // Tick.
                    this.ignoreFirst = false;
                }
                //re-set the timer         
                this.timer.Enabled = true;
            }
        }
        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, so handlers that touch
        /// controls must marshal to the UI thread.
        /// </summary>
        public void Timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            this.timer.Enabled = false;
            // If Fire was called only once in the window, the timer elapses with the flag still
            // set and nothing more is raised.
            if (this.ignoreFirst == true)
            {
                this.ignoreFirst = true;
                return; //ignore event
            }
            if (this.Tick != null)
            {
                this.Tick(this.sender, new EventBufferTickArgs<T>(this.Data));
            }
        }

        public int Interval
        {
            get
            {
                return Convert.ToInt32(this.timer.Interval);
            }
            set
            {
                this.timer.Interval = value;
            }
        }

        public T Data { get; set; }

    }
}
