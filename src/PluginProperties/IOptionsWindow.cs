namespace GisCore.PluginProperties
{
    /// <summary>
    /// Defines visibility for OK and Cancel buttons that place on the option pane control.
    /// </summary>
    public interface IOptionsWindow
    {
        /// <summary>
        /// When false, the options pane hides its OK and Cancel buttons.
        /// </summary>
        bool IsOkCancelEnabled { get; set; }
    }
}
