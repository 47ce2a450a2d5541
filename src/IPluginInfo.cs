/*
 * Read-only descriptive metadata for a plugin, including a System.Drawing icon and an array of
 * declared dependencies.
 */
namespace GisCore
{
    using System.Drawing;

    public interface IPluginInfo
    {
        string Name { get; }

        string Title { get; }
        string Description { get; }
        Bitmap Icon { get; }
        string Version { get; }
        PluginDependence[] Dependencies { get; }
    }
}
