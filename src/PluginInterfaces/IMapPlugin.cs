/*
 * Map contract for plugins built on the ArcGIS client: navigation by zoom, center and extent,
 * layer registration, ordering and visibility, map-level settings, and events for pointer input,
 * gestures and extent changes. The delegates pass map coordinates, and their ref parameters let a
 * handler write a value back to the code raising the event.
 */
using ESRI.ArcGIS.Client;
using ESRI.ArcGIS.Client.Geometry;
using System.Windows.Media;

namespace GisCore.PluginInterfaces
{
    /// <summary>
    /// The changing and changed delegates share one signature: extent, scale and resolution.
    /// </summary>
    public delegate void MapExtentChangedHandler(Envelope extent, double scale, double resolution);

    public delegate void MapExtentChangingHandler(Envelope extent, double scale, double resolution);

    /// <summary>
    /// The gesture args are passed by ref, so a handler may replace them.
    /// </summary>
    public delegate void MapGestureHandler(MapPoint position, ref Map.MapGestureEventArgs e);

    /// <summary>
    /// The four mouse delegates share one shape; handled is passed by ref so a handler's assignment
    /// reaches the raiser.
    /// </summary>
    public delegate void MapMouseClickHandler(MapPoint position, ref bool handled);

    public delegate void MapMouseDownHandler(MapPoint position, ref bool handled);

    public delegate void MapMouseMoveHandler(MapPoint position, ref bool handled);

    public delegate void MapMouseUpHandler(MapPoint position, ref bool handled);

    public interface IMapPlugin
    {
        bool IsReady { get; }
        double MapResolution { get; }

        void Zoom(double value);

        bool ZoomTo(double x, double y, double scale);
        bool ZoomTo(Envelope extent);

        bool CenterTo(double x, double y, double screenPercentage);
        void SetExtent(Envelope extent);

        Envelope GetExtent();

        bool IsBusy { get; set; }

        /// <summary>
        /// Takes the maximum first, then the minimum.
        /// </summary>
        void SetMapResolution(double max, double min);

        void RegisterLayer(Layer layer);
        void RemoveMapLayer(string id);
        void RegisterOverViewLayer(Layer layer);
        void RegisterControlToMainGrid(System.Windows.Controls.Control control);

        void ChangeCoordinatePanel(System.Windows.Controls.Control control);

        void SortMapLayers(string[] layerIds);
        void SetRotation(double rotate);
        void RefreshExtent();
        void VisibilityLayer(string layerId, bool visibility);
        double GetScale();
        double GetActualWidth();
        double GetActualHeight();
        void SetMapBackground(Brush brush);

        SpatialReference GetSpatialReference();

        event MapMouseMoveHandler MapMouseMove;
        event MapMouseDownHandler MapMouseDown;
        event MapMouseUpHandler MapMouseUp;
        event MapMouseClickHandler MapMouseClick;
        event MapGestureHandler MapGesture;
        event MapExtentChangingHandler MapExtentChanging;
        event MapExtentChangedHandler MapExtentChanged;
    }
}
