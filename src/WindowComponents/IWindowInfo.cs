namespace GisCore.WindowComponents
{
    /// <summary>
    ///  Metadata for window plugins
    /// </summary>
    public interface IWindowInfo
    {
        /// <summary>
        /// True marks the window that hosts the map.
        /// </summary>
        bool IsMap { get; }
    }
}
