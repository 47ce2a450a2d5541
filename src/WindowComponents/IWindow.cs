/*
 * Window-plugin contract giving title, description, icon and id; InheritedExport makes every
 * implementing type a MEF export.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace GisCore.WindowComponents
{
	[InheritedExport]
	public interface IWindow
	{
		#region Auto generated properties

		string Title { get; }
		string Description { get;  }
		BitmapSource Icon { get; }
		string Id { get; }

		#endregion

	}
}
