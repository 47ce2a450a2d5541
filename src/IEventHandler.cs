namespace GisCore
{
    /// <summary>
    /// Implemented by plugins that receive events routed through IPluginEventManager.
    /// </summary>
    public interface IEventHandler
    {
        /// <summary>
        /// Exchanging events between the plugins.
        /// </summary>
        /// <remarks>
        /// It is essential that event handler notify IPluginEventManager about events by which exchanging is provided.
        /// It is sender responsibility to use IPluginEventManager and to raise event.
        /// </remarks>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void NotifyEvent(IPluginInfo sender, PluginEvent e);
    }
}
