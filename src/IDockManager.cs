/*
 * Registers plugin windows, optionally as tabbed documents with a visibility check box, and the
 * ribbon, and sets, saves or reloads the dock layout.
 */
using System.Windows.Controls;
using GisCore.WindowComponents;

namespace GisCore
{
    public interface IDockManager
    {
        void RegisterWindow(IWindow pluginWindow, bool isTabbedDocument, CheckBox visibilityToggle = null);
        void RegisterRibbon(Control ribbonControl);
        void SetDefaultLayout();
        void SaveUserLayout();
        void LoadUserLayout();
        bool UserLayoutExist { get; }
    }
}
