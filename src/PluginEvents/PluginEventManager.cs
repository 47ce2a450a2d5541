/*
 * Delivers plugin events asynchronously. RaiseEvent puts an event on a queue, and a worker set up
 * in the constructor takes events off one at a time, looks up the handlers registered for the
 * event's name and notifies them in parallel. Subscriptions are kept in two mirrored dictionaries,
 * name to handlers and handler to names, and both are changed only under _locker. Handler
 * exceptions are logged and shown in a message box without stopping delivery to the other
 * handlers. The constructor also fills a pool of three extra workers, each bound to a
 * single-notification method, and each is returned to the pool when it completes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;

using GisCore.Utils;

namespace GisCore.PluginEvents
{
    /// <summary>
    /// Exported as a shared MEF part, so a container hands the same manager instance to every
    /// importer.
    /// </summary>
    [Export(typeof(IPluginEventManager))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public sealed class PluginEventManager : APluginEventManager
    {
        #region ThreadWorker for Event Notification
        /// <summary>
        /// Argument bundle for a pooled worker: one handler and the event it is to be notified of.
        /// </summary>
        class EventWorker
        {
            public IEventHandler EventHandler { get; set; }
            public PluginEvent PluginEvent { get; set; }
        }
        #endregion ThreadWorker for Event Notification

        #region Fields
        private object _locker = new object();
        /// <summary>
        /// Handler to event names; mirrors _register and lets ReleaseEventHandler find every name
        /// of a handler without scanning all events.
        /// </summary>
        private Dictionary<IEventHandler, List<string>> _handlers = new Dictionary<IEventHandler, List<string>>();
        /// <summary>
        /// Event name to subscribed handlers, read by the delivery loop to find whom to notify.
        /// </summary>
        private Dictionary<string, List<IEventHandler>> _register = new Dictionary<string, List<IEventHandler>>();
        private BlockingQueue<PluginEvent> _eventsQueue = new BlockingQueue<PluginEvent>();
        private ThreadWorker _worker = new ThreadWorker();

        private const int EVENT_WORKER_COUNT = 3;
        private ResourcePool<ThreadWorker> _eventWorkerPool = new ResourcePool<ThreadWorker>();
        #endregion Fields

        #region Ctor
        public PluginEventManager()
        {
            _worker.DoWork += new System.ComponentModel.DoWorkEventHandler(worker_DoWork);
            _worker.RunWorkerAsync(null);

            // Each pooled worker runs eventWorker_DoNotify and goes back to the pool through
            // eventWorker_RunWorkerCompleted.
            for (int i = 0; i < EVENT_WORKER_COUNT; i++)
            {
                ThreadWorker eventWorker = new ThreadWorker();
                eventWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(eventWorker_DoNotify);
                eventWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(eventWorker_RunWorkerCompleted);
                _eventWorkerPool.Add(eventWorker);
            }
        }
        #endregion Ctor

        #region APluginEventManager Methods
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The field is cleared before Abort, so a later pass finds null and does not abort
                // again.
                ThreadWorker worker = _worker;
                _worker = null;
                if (worker != null)
                {
                    worker.Abort();
                }
            }
        }
        public override void RegisterEvent(IEventHandler handler, string name)
        {
            // A disposed manager ignores new registrations without throwing.
            if (IsDisposed) return;

            if (handler == null) throw new PluginEventException("Handler can't be NULL.");
            if (name == null) throw new PluginEventException("Event name can't be NULL.");

            lock (_locker)
            {
                List<IEventHandler> register;
                if (!_register.TryGetValue(name, out register))
                {
                    register = new List<IEventHandler>();
                    _register.Add(name, register);
                }

                // Duplicates are not checked: registering the same handler for the same name twice
                // stores it twice, so it is notified twice per event and needs two ReleaseEvent
                // calls.
                register.Add(handler);

                // keep handlers dictionary up-to-date
                List<string> handlers;
                if (!_handlers.TryGetValue(handler, out handlers))
                {
                    handlers = new List<string>();
                    _handlers.Add(handler, handlers);
                }

                handlers.Add(name);
            }
        }
        public override void ReleaseEventHandler(IEventHandler handler)
        {
            if (handler == null) throw new PluginEventException("Handler can't be NULL.");

            lock (_locker)
            {
                List<string> handlers;
                if (_handlers.TryGetValue(handler, out handlers))
                {
                    // Iterates a copy because ReleaseEvent removes names from this same list;
                    // taking _locker again inside ReleaseEvent works because C# locks are
                    // re-entrant on the same thread.
                    foreach (string name in handlers.ToArray())
                    {
                        ReleaseEvent(handler, name);
                    }
                }
            }
        }
        public override void ReleaseEvent(IEventHandler handler, string name)
        {
            if (handler == null) throw new PluginEventException("Handler can't be NULL.");
            if (name == null) throw new PluginEventException("Event name can't be NULL.");

            lock (_locker)
            {
                // remove from register
                List<IEventHandler> register;
                if (_register.TryGetValue(name, out register))
                {
                    // List.Remove drops only the first occurrence, and an emptied list stays in
                    // _register, so later events of that name get an empty array and notify
                    // nobody.
                    register.Remove(handler);
                }

                // remove from list of handlers
                List<string> handlers;
                if (_handlers.TryGetValue(handler, out handlers))
                {
                    handlers.Remove(name);

                    // if there is no more event for handler remove it from dictionary
                    if (handlers.Count == 0)
                    {
                        // Removing the empty entry keeps _handlers from holding handlers that no
                        // longer listen to any event.
                        _handlers.Remove(handler);
                    }
                }
            }
        }
        public override void RaiseEvent(object sender, PluginEvent e)
        {
            if (sender == null) throw new PluginEventException("Message sender can't be NULL", e);
            if (e == null) throw new PluginEventException("Raised event can't be null reference", e);

            // add event to queue
            _eventsQueue.Enqueue(e);
            // Received is counted after queuing, and together with Processed it gives
            // Stats.InQueue.
            this.Stats.Received++;
        }
        #endregion APluginEventManager Methods

        #region Methods
        /// <summary>
        /// the worker thread
        /// </summary>
        private void worker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            PluginEvent pe;
            IEventHandler[] eventHandlers;
            // Loops while the thread's state is exactly Running or Background; a state that also
            // carries another flag, such as a requested abort, ends the loop.
            while (System.Threading.Thread.CurrentThread.ThreadState == System.Threading.ThreadState.Running || System.Threading.Thread.CurrentThread.ThreadState == System.Threading.ThreadState.Background)
            {
                try
                {
                    // Takes the next event; events are handled one after another in the order Get
                    // returns them.
                    pe = _eventsQueue.Get();
                    lock (_locker)
                    {
                        List<IEventHandler> register;
                        _register.TryGetValue(pe.Name, out register);
                        
                        if (register != null)
                        {
                            // Handlers are copied under the lock and notified outside it, so a
                            // handler can register or release events during notification without
                            // changing the array being iterated; a handler released meanwhile
                            // still receives this event.
                            eventHandlers = register.ToArray();
                        }
                        else
                        {   // There is no interested subscriber
                            eventHandlers = null;
                        }
                    }

                    // Parallel.ForEach returns only after every handler has finished, so the next
                    // event waits for the slowest handler, while the handlers of one event run
                    // concurrently in no fixed order.
                    if (eventHandlers != null)
                    {
                        // notify intereted plugins
                        System.Threading.Tasks.Parallel.ForEach(eventHandlers, delegate(IEventHandler eh)
                        {
                            if (eh == null)
                            {
                                logger.Fatal("EventHandler is NULL reference");
                            }

                            // Elapsed time is traced in ticks of 100 ns, e.g. a 2 ms notification
                            // logs time=20000.
                            var start = System.DateTime.Now;
                            try { eh.NotifyEvent(null, pe); }
                            catch (Exception ex) 
                            {
                                // A failing handler is logged here and does not stop the remaining
                                // handlers of the same event.
                                logger.ErrorException(ex.Message, ex);
                                
                                // The message box is shown on its own task, so delivery goes on
                                // while it is open.
                                System.Threading.Tasks.Task.Run(() => { System.Windows.MessageBox.Show(ex.Message + "\n" + ex.StackTrace, "Error: Notify event"); });
                            }
                            if (logger.IsTraceEnabled)
                            {
                                // Handlers that are also plugins are traced with their Id, others
                                // only with the event name.
                                IPlugin plugin = eh as IPlugin;
                                if (plugin == null)
                                {
                                    logger.Trace(string.Format("Notified[Event.Name={0}] => [time={1}]", pe.Name, (System.DateTime.Now - start).Ticks));
                                }
                                else
                                {
                                    logger.Trace(string.Format("Notified[Plugin.ID={0}, Event.Name={1}] => [time={2}]", plugin.Id, pe.Name, (System.DateTime.Now - start).Ticks));
                                }
                            }
                        });
                    }
                }
                catch (System.Threading.ThreadAbortException)
                {
                    logger.Info("PluginManager worker thread has been terminated.");
                }
                catch (Exception ex) 
                {
                    // Errors outside the handlers, e.g. a null event name making TryGetValue
                    // throw, are logged and shown, and the loop goes on with the next event.
                    logger.ErrorException(ex.Message, ex);
                    
                    System.Threading.Tasks.Task.Run(() => { System.Windows.MessageBox.Show(ex.Message + "\n" + ex.StackTrace, "Error"); });
                }

                // Counted after every pass, whether or not delivery succeeded.
                this.Stats.Processed++;
            }
        }

        private void eventWorker_DoNotify(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            // A call whose sender is not a ThreadWorker is logged as fatal and delivers nothing.
            if ((sender is ThreadWorker) == false)
            {
                logger.FatalException("Sender must be type of 'ThreadWorker'", new ArgumentException());
                return;
            }

            try
            {
                // The worker's argument must be an EventWorker; anything else is reported through
                // the catch below, like a handler failure.
                if ((e.Argument is EventWorker) == false) throw new ArgumentException("Event background worker must get 'EventWorker' instance as argument.");

                EventWorker eventWorker = (EventWorker)e.Argument;

                eventWorker.EventHandler.NotifyEvent(null, eventWorker.PluginEvent);
            }
            catch (Exception ex) 
            {
                logger.ErrorException(ex.Message, ex);
                
                // Unlike the delivery loop, this shows the message box directly on the worker's
                // own thread.
                System.Windows.MessageBox.Show(ex.Message + "\n" + ex.StackTrace, "Error");
            }
        }

        /// <summary>
        /// Runs when a pooled worker finishes and hands it back to the pool so it can be taken
        /// again.
        /// </summary>
        private void eventWorker_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            if ((sender is ThreadWorker) == false)
            {
                logger.FatalException("Sender must be type of 'ThreadWorker'", new ArgumentException());
            }

            // return worker to pool
            _eventWorkerPool.Release((ThreadWorker)sender);            
        }
        #endregion Methods
        /// <summary>
        /// One static NLog logger named after this class, shared by the delivery loop and all
        /// workers.
        /// </summary>
        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();
    }
}
