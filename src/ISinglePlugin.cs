namespace GisCore
{
    /// <summary>
    /// A plugin of which the shell loads one instance, together with its descriptive metadata.
    /// </summary>
    public interface ISinglePlugin : IPlugin, IPluginInfo
    {
    }
}
