/*
 * Exposes the StackPanel that serves as the map's left panel.
 */
using System.Windows.Controls;

namespace GisCore.PluginInterfaces
{
    public interface IMapContainer
    {
        StackPanel LeftPanel { get; }
    }
}
