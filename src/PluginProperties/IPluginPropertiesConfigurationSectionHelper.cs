// ReSharper disable once CheckNamespace
namespace GisCore.PluginProperties
{
    /// <summary>
    /// Persistence of plugin properties; an implementation is also an
    /// <see cref="IConfigurationSectionReader"/> and an <see cref="IConfigurationSectionWriter"/>.
    /// </summary>
    public interface IPluginPropertiesConfigurationSectionHelper
    {
    }
}
