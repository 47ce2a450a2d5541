/*
 * Base for plugin event managers: derived classes do the registering, releasing and raising of
 * events, and this class adds throughput statistics and a dispose sequence that runs once.
 * Construction creates an EventManagerStats whose timer starts at once. Every ten seconds that
 * timer turns the Received and Processed counters, which the derived class increments, into
 * per-second rates. Disposing marks the instance disposed, stops the statistics timer and then
 * calls the derived Dispose(bool).
 */
using System;
using System.Threading;
using System.Timers;

namespace GisCore.PluginEvents
{
    public abstract class APluginEventManager : IPluginEventManager, IDisposable
    {
        #region Statistics
        internal EventManagerStats Stats { get; set; }

        /// <summary>
        /// The derived manager writes the counters, and the timer recomputes the rates from the
        /// change since its previous tick.
        /// </summary>
        public class EventManagerStats
        {
            #region Fields
            private long _lastReceived = 0;
            private long _lastProcessed = 0;
            private DateTime _lastTime;
            private System.Timers.Timer _avgTimer;
            private APluginEventManager _manager;
            #endregion Fields
            #region Constructors
            public EventManagerStats(APluginEventManager manager)
            {
                _manager = manager;

                // Ticks every 10,000 ms, but the rate is divided by the time that actually
                // elapsed, so a late tick still gives a correct average.
                _avgTimer = new System.Timers.Timer(10 * 1000);
                _avgTimer.Elapsed += new ElapsedEventHandler(_avgTimer_Elapsed);
                _avgTimer.Enabled = true;

                _lastTime = DateTime.Now;
            }
            #endregion Constructors

            #region Properties
            public long Received { get; internal set; }
            public double ReceivedInSecond { get; internal set; }
            public long Processed { get; internal set; }
            public double ProcessedInSecond { get; internal set; }
            public long Notifications { get; internal set; }
            /// <summary>
            /// Events counted as received but not yet as processed, e.g. Received 120 and Processed
            /// 115 give 5.
            /// </summary>
            internal long InQueue 
            {
                get { return Received - Processed; }
            }
            #endregion Properties

            #region Methods
            public void Reset()
            {
                Received = 0;
                ReceivedInSecond = 0;

                Processed = 0;
                ProcessedInSecond = 0;

                Notifications = 0;
            }
            /// <summary>
            /// Stops and disposes the timer so no rate updates run after the manager is disposed.
            /// </summary>
            public void Stop()
            {
                if (_avgTimer != null)
                {
                    _avgTimer.Stop();
                    _avgTimer.Dispose();
                }
            }


            /// <summary>
            /// The rate is the counter change divided by the seconds since the last tick, e.g.
            /// Processed rising from 400 to 650 over 10 s gives 25 per second; the new values then
            /// become the base for the next tick.
            /// </summary>
            private void _avgTimer_Elapsed(object sender, ElapsedEventArgs e)
            {
                DateTime now = DateTime.Now;
                double inSeconds = (now - _lastTime).TotalSeconds;
                ProcessedInSecond = (Processed - _lastProcessed) / inSeconds;
                ReceivedInSecond = (Received - _lastReceived) / inSeconds;

                _lastTime = now;
                _lastProcessed = Processed;
                _lastReceived = Received;
            }
            #endregion Methods
        }
        #endregion Statistics

        #region Ctor
        public APluginEventManager()
        {
            IsDisposed = false;

            this.Stats = new EventManagerStats(this);
        }
        #endregion Ctor

        #region IPluginEventManager Methods
        public abstract void RegisterEvent(IEventHandler handler, string name);
        public abstract void ReleaseEvent(IEventHandler handler, string name);
        public abstract void ReleaseEventHandler(IEventHandler handler);
        public abstract void RaiseEvent(object sender, PluginEvent e);
        #endregion IPluginEventManager Methods

        #region IDisposable Methods

        protected bool IsDisposed
        {
            get;
            set;
        }
        public void Dispose()
        {
            DisposeImpl(true);
            System.GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Invoke Dispose method.
        /// </summary>
        private void DisposeImpl(bool disposing)
        {
            // The flag turns a repeated Dispose call into a no-op, so the timer is stopped and the
            // derived cleanup is run only once.
            if (!IsDisposed)
            {
                IsDisposed = true;

                // Get rid of managed resources.
                if(this.Stats != null)
                    this.Stats.Stop();

                // The derived cleanup runs only after the statistics timer has been stopped.
                Dispose(disposing);
            }
        }

        protected abstract void Dispose(bool disposing);
        #endregion IDisposable Methods
    }
}
