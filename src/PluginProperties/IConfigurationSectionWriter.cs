// ReSharper disable once CheckNamespace
namespace GisCore.PluginProperties
{
    public interface IConfigurationSectionWriter
    {
        /// <summary>
        /// Stores the given text as one configuration section.
        /// </summary>
        void Write(string data);
    }
}
