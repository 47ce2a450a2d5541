using System;
using System.ComponentModel.Composition;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reflection;
using System.Windows.Controls;
using GisCore.Extensions;
using GisCore.Extensions.System;
using GisCore.Extensions.ObjectExtensions;
using NLog;

namespace GisCore.PluginProperties
{
	/// <summary>
	/// Implementation for <c>IPluginProperties</c> with possible notification when property changed
	/// </summary>
	[PartCreationPolicy(CreationPolicy.Shared)]
	[InheritedExport]
	public abstract class APluginProperties<T> : IPluginProperties, INotifyPropertyChanged, ICloneable where T : class, IPluginProperties
	{
		/// <summary>
		/// Update (rediner) synchronization object
		/// </summary>
		private volatile object _updateLock = new object();
		
		/// <summary>
		/// Updated event
		/// </summary>
		private EventHandler _updatedEvent = null;
		
		/// <summary>
		/// Determines whether class has been initialized or not
		/// </summary>
		private bool _isInitialized = false;

		/// <summary>
		/// Get plugin information
		/// </summary>
		/// <returns></returns>
		public abstract IPluginInfo GetPluginInfo();
		
		/// <summary>
		/// Get control
		/// </summary>
		/// <returns></returns>
		public abstract UserControl GetControl();
		
		/// <summary>
		/// Updated event
		/// </summary>
		public event EventHandler Updated
		{
			add
			{
				lock( _updateLock ) _updatedEvent += value;
				// Late subscribers that join after the first Update are invoked right away, so
				// none miss the current state.
				if( _isInitialized )
				{
					// Locks on the update lock, so the call does not overlap a copy in Update.
					lock( _updateLock )
					{
						value(this, null);
					}
				}
			}
			remove
			{
				lock( _updateLock ) _updatedEvent -= value;
			}
		}
		
		/// <summary>
		/// Update properties
		/// </summary>
		public void Update()
		{
			_isInitialized = true;
			OnUpdate();
		}

		/// <summary>
		/// Update template properties to local instance
		/// </summary>
		/// <param name="obj">Source</param>
		public void Update( object obj )
		{
			obj.ThrowIfNull(()=>obj);
			
			var t = obj.GetType();
			// Source and target must have the exact same runtime type; a subclass is rejected.
			if( !GetType().Equals(t) ) throw new InvalidCastException("Target and source objects are not the same type.");

			lock( _updateLock )
			{
				// Only public fields are copied; constants are skipped because they cannot be set.
				foreach(FieldInfo i in GetType().GetFields())
				{
					if( !i.IsLiteral ) // ignoruj konstanty
					{
						i.SetValue( this, t.GetField(i.Name).GetValue(obj) ); 
					}
				}
				
				foreach( PropertyInfo i in GetType().GetProperties() )
				{
					// Read-only properties are skipped. A setter failure is only logged, so the
					// rest still copy.
					if( t.GetProperty(i.Name).CanWrite )
					{
						try
						{
							i.SetValue( this, t.GetProperty(i.Name).GetValue(obj, null), null );
						}
						catch( Exception ex )
						{
							try
							{
								logger.ErrorException( 
									String.Format(
										"New property value was not apply:\n\tMessage={0};\n\tObject={1};\n\tProperty={2};\n\tValue={3}",
										ex.Message,
										GetType().AssemblyQualifiedName,
										i.Name,
										t.GetProperty(i.Name).GetValue(obj, null)
									),
									ex
								);							
							}
							catch( Exception ex2 )
							{
								logger.ErrorException( ex2.Message, ex2 );
							}
						}
					}
				}
			}
			
			// Marks the instance initialized and raises Updated after all values are copied.
			Update();
		}

		/// <summary>
		/// Indicates that some property has been changed
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Raises when property has been changed
		/// </summary>
		/// <param name="expression"> Expression which contains changed property </param>
		protected void OnPropertyChanged(Expression<Func<object>> expression)
		{
			OnPropertyChanged(Property.GetPropertyName(expression));
		}

		/// <summary>
		/// Raises when property has been changed
		/// </summary>
		/// <param name="propertyName"> Name of property </param>
		protected void OnPropertyChanged(string propertyName)
		{
			lock (_updateLock)
			{
				var handler = PropertyChanged;
				// The copy is tested and invoked, so a change in between cannot null it.
				if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		/// <summary>
		/// Clone properties
		/// </summary>
		/// <returns></returns>
		public object Clone()
		{
			// The clone goes through XML serialization, so only members that serialize are carried
			// over.
			return this.XmlDeepClone<object>();
		}

		/// <summary>
		/// Executes <c>Updated</c> event delegates
		/// </summary>
		protected void OnUpdate()
		{
			var handler = _updatedEvent;
			if (handler != null)
			{
				handler(this, null);
			}
		}

		private static readonly Logger logger = LogManager.GetCurrentClassLogger();
	}
}
