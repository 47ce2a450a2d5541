using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Drawing;

namespace GisCore
{
	/// <summary>
	/// Abstract class for single instance plugin
	/// </summary>
	public abstract class SinglePlugin : ISinglePlugin, IEventHandler, IPartImportsSatisfiedNotification
	{
		/// <summary>
		/// Import plugin event manager
		/// </summary>
		[Import(typeof(IPluginEventManager))]
		protected IPluginEventManager _eventManager = null;

		/// <summary>
		/// Destructor
		/// </summary>
		~SinglePlugin()
		{
			// Finalizer path passes false, so the derived Dispose must not touch other managed
			// objects then.
			DisposeImpl(false);
		}

		public abstract void OnImportsSatisfied();

		/// <summary>
		/// Dispose implementation
		/// </summary>
		/// <param name="disposing"> </param>
		private void DisposeImpl(bool disposing)
		{
			// The guard lets Dispose run at most once across the explicit call and the finalizer.
			if (!disposed)
			{
				Dispose(disposing);
			}
			disposed = true;
		}

		/// <summary>
		/// Abstract dispose method
		/// </summary>
		protected abstract void Dispose(bool disposing);

		/// <summary>
		/// Dispose method implementation
		/// </summary>
		public void Dispose()
		{
			DisposeImpl(true);
			// Cleanup has already run, so the finalizer is skipped.
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Plugin ID
		/// </summary>
		public string Id
		{
			// The Id equals the full type name, so two plugins of the same class share one Id.
			get { return Name; }
		}

		/// <summary>
		/// Plugin name
		/// </summary>
		public string Name
		{
			get { return GetType().FullName; }
		}

		/// <summary>
		/// Plugin visible title (localized)
		/// </summary>
		public abstract string Title
		{
			get;
		}

		/// <summary>
		/// Plugin description (localized)
		/// </summary>
		public string Description
		{
			get { return null; }
		}

		/// <summary>
		/// Plugin icon (small, 16x16 for example)
		/// </summary>
		public Bitmap Icon
		{
			get { return null; }
		}

		/// <summary>
		/// Plugin version
		/// </summary>
		public string Version
		{
			get { return null; }
		}

		/// <summary>
		/// Plugin dependencies from another plugins
		/// </summary>
		public PluginDependence[] Dependencies
		{
			get { return null; }
		}

		/// <summary>
		/// Method for initializing plugin
		/// </summary>
		public abstract void Initialized();

		/// <summary>
		/// Notifying for event
		/// </summary>
		/// <param name="sender"> Sender of event </param>
		/// <param name="e"> Event </param>
		public abstract void NotifyEvent(IPluginInfo sender, PluginEvent e);

		//Change state for disposing object
		protected bool disposed = false;
	}

	/// <summary>
	/// Plugin dependency
	/// </summary>
	public class PluginDependence
	{
		#region Members

		private string name;
		private string version;

		#endregion

		#region Constructor and Destructor

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="name"> Plugin name </param>
		/// <param name="version"> Plugin version </param>
		internal PluginDependence(string name, string version)
		{
			this.name = name;
			this.version = version;
		}

		#endregion
	}

	/// <summary>
	/// Event from plugin to another plugin
	/// </summary>
	public class PluginEvent
	{
		#region Constructor and Destructor

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="name"> </param>
		public PluginEvent(string name)
		{
			// Only null is rejected; an empty name is accepted.
			if (name == null)
			{
				throw new PluginEventException("Event name can't be null reference");
			}

			Name = name;
			// Data always starts as an empty dictionary and is never null.
			Data = new Dictionary<string, object>();
		}

		#endregion

		#region Propeties

		/// <summary>
		/// Event name
		/// </summary>
		public string Name { get; private set; }
		/// <summary>
		/// Custom user data
		/// </summary>
		public object CustomData { get; set; }
		/// <summary>
		/// Data of events
		/// </summary>
		public Dictionary<string, object> Data { get; private set; }

		#endregion
	}

	[Serializable]
	public class PluginEventException : Exception
	{
		/// <summary>
		/// Context info
		/// </summary>
		private PluginEvent _pluginEvent = null;

		#region Constructors

		/// <summary>
		/// Simple constructor
		/// </summary>
		public PluginEventException() {}

		/// <summary>
		/// Constructor with message
		/// </summary>
		/// <param name="message"> Message </param>
		public PluginEventException(string message) : base(message) {}

		/// <summary>
		/// Constructor with message and event context info
		/// </summary>
		/// <param name="message"> Message </param>
		/// <param name="e"> Event </param>
		public PluginEventException(string message, PluginEvent e) : this(message)
		{
			_pluginEvent = e;
		}

		/// <summary>
		/// Constructor with message, event context info and original exception
		/// </summary>
		/// <param name="message"> Message </param>
		/// <param name="e"> Event </param>
		/// <param name="ex"> Original exception</param>
		public PluginEventException(string message, PluginEvent e, Exception ex) : base(message, ex)
		{
			_pluginEvent = e;
		}

		#endregion
	}
}
