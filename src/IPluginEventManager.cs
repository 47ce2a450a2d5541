using System;

namespace GisCore
{
    /// <summary>
    /// Provides loosely-coupled communication between the decoupled plugins.
    /// </summary>
    public interface IPluginEventManager: IDisposable
    {
        /// <summary>
        /// Raises selected event with specified event arguments and notifies all registered handlers.
        /// </summary>
        /// <param name="sender">Plugin that raising given event.</param>
        /// <param name="e">Plugin event with event name and additional arguments.</param>
        void RaiseEvent(object sender, PluginEvent e);

        /// <summary>
        /// Registers the listener for the given event name.
        /// </summary>
        /// <param name="handler">Plugin that must notified about given event.</param>
        /// <param name="name">Event name that must notify given plugin.</param>
        void RegisterEvent(IEventHandler handler, string name);

        /// <summary>
        /// Releases the listener for the given event name.
        /// </summary>
        /// <param name="handler">Plugin that must be suppressed from notification for given event.</param>
        /// <param name="name">Event name that must suppress notification given plugin.</param>
        void ReleaseEvent(IEventHandler handler, string name);

        /// <summary>
        /// Releases all listeners for the given handler. 
        /// </summary>
        /// <param name="handler">Plugin that must be suppressed from notification for all events.</param>
        void ReleaseEventHandler(IEventHandler handler);
    }
}
