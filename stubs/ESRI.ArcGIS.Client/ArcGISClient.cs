// Stand-in for the ArcGIS map SDK for WPF, which no package registry serves.
// It holds only the types that GisCore names, with no members, so that GisCore compiles;
// the real SDK is handed in by the shell's map plugin.

namespace ESRI.ArcGIS.Client
{
	/// <summary>
	/// Stand-in for a map layer.
	/// </summary>
	public class Layer
	{
	}

	/// <summary>
	/// Stand-in for the map control.
	/// </summary>
	public class Map
	{
		/// <summary>
		/// Stand-in for the arguments of a map gesture.
		/// </summary>
		public class MapGestureEventArgs
		{
		}
	}
}

namespace ESRI.ArcGIS.Client.Geometry
{
	/// <summary>
	/// Stand-in for a rectangular extent.
	/// </summary>
	public class Envelope
	{
	}

	/// <summary>
	/// Stand-in for a point in map coordinates.
	/// </summary>
	public class MapPoint
	{
	}

	/// <summary>
	/// Stand-in for a spatial reference.
	/// </summary>
	public class SpatialReference
	{
	}
}
