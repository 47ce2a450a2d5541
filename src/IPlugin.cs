namespace GisCore
{
    /// <summary>
    /// This interface must be implemented by a plugin that is to be loaded by the shell.
    /// IPlugin classes must have IPlugin Attribute - if they don't then they will not be recognized.
    /// Also those classes must exist in an assembly discoverable by the appliaction's MEF container.
    /// See the PluginAttribute class for an example.
    /// </summary>
    public interface IPlugin : System.IDisposable, IEventHandler
    {
        
        /// <summary>
        /// An Id to uniquely identify the plugin. 
        /// Two plugins with the same Id cannot be loaded at the same time.
        /// </summary>
        string Id { get; }
       
        /// <summary>
        /// Called after the plugin is initialized by the main application framework.
        /// Here plugin can call functionality of other plugins.
        /// Note that under normal circumstances, the plugin's destructor and Dispose
        /// methods or Finalizer should not be called.
        /// </summary>
        void Initialized();
    }
}
