// ReSharper disable once CheckNamespace
namespace GisCore.PluginProperties
{
    public interface IConfigurationSectionReader
    {
        /// <summary>
        /// Returns the raw text of one configuration section.
        /// </summary>
        string Read();
    }
}
