// ReSharper disable once CheckNamespace
namespace GisCore.PluginProperties
{
    /// <summary>
    /// Loads and saves plugin property sets from the default source, a section reader or writer, or
    /// a named file.
    /// </summary>
    public interface IPluginPropertiesManager
    {
        void Load();
        void Load(IConfigurationSectionReader reader);
        void Load(string fileName);
        IPluginProperties[] PluginProperties { get; }
        void Save();
        void Save(IConfigurationSectionWriter writer);
        void Save(string fileName);
    }
}
