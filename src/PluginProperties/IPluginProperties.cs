// ReSharper disable once CheckNamespace

using System;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Windows.Controls;
using GisCore.PluginProperties;

namespace GisCore.PluginProperties
{
    /// <summary>
    /// Container of plugin properties.
    /// </summary>
    [InheritedExport()]
    public interface IPluginProperties : INotifyPropertyChanged, ICloneable
    {
        /// <summary>
        /// Links these properties to the plugin they configure.
        /// </summary>
        IPluginInfo GetPluginInfo();

        /// <summary>
        /// Returns the editor control shown for these properties.
        /// </summary>
        UserControl GetControl();
        void Update();
        /// <summary>
        /// Refreshes the properties from the given object.
        /// </summary>
        void Update(object obj);
    }
}
