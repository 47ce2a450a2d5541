using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Data;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Interactivity;
using System.Xml;
using System.Xml.Serialization;
using ESRI.ArcGIS.Client;
using NLog;
using ProjNet.CoordinateSystems;
using ProjNet.CoordinateSystems.Transformations;
using ProjNet.IO.CoordinateSystems;

namespace GisCore.Utils
{
	/// <summary>
	/// Unbounded queue where Get blocks until an element is available.
	/// </summary>
	public class BlockingQueue<T>
	{
		private volatile Queue<T> q = new Queue<T>();

		public void Enqueue(T element)
		{
			lock (q)
			{
				q.Enqueue(element);
				// Wakes one waiter blocked in Get.
				Monitor.Pulse(q);
			}
		}

		public T Get()
		{
			lock (q)
			{
				// The loop re-checks after waking, because another consumer may have taken the
				// element first.
				while (q.Count == 0)
				{
					Monitor.Wait(q);
				}
				return q.Dequeue();
			}
		}

		public void Clear()
		{
			lock (q)
			{
				q.Clear();
			}
		}

		/// <summary>
		/// Return current count of elements
		/// </summary>
		public int Count
		{
			get
			{
				// Read without the lock, so the value may already be stale when used.
				return q.Count;
			}
		}

		/// <summary>
		/// Return <b>true</b> if queue contains specified element
		/// </summary>
		/// <param name="element"></param>
		public bool Contains(T element)
		{
			lock (q)
			{
				return q.Contains(element);
			}
		}

		/// <summary>
		/// Return <b>true</b> if queue contains specified element with same state
		/// </summary>
		/// <param name="comparator"></param>
		public bool Contains(IComparable<T> comparator)
		{
			// Works on a snapshot, so the comparator runs outside the lock.
			T[] l = ToArray();
			foreach (T element in l)
			{
				if (comparator.CompareTo(element) == 0)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Creates and returns copy of queue's items as array type T 
		/// </summary>
		/// <returns>Copy of queue items</returns>
		public T[] ToArray()
		{
			lock (q)
			{
				return q.ToArray();
			}
		}
	}

	/// <summary>
	/// Converts a specified Boolean value to its opposite Boolean value.
	/// </summary>
	[ValueConversion(typeof(bool), typeof(bool))]
	public class InvertBooleanConverter : IValueConverter
	{
		public object Convert(object value, Type targetType,
							  object parameter, CultureInfo culture)
		{
			// A null or non-bool value makes this cast throw.
			bool booleanValue = (bool)value;
			return !booleanValue;
		}

		public object ConvertBack(object value, Type targetType,
								  object parameter, CultureInfo culture)
		{
			bool booleanValue = (bool)value;
			return !booleanValue;
		}
	}

	/// <summary>
	/// Statick class which convert a position on [X,Y] into different coordinate system.
	/// Contents two methods, the first one converts JTSK to WGS84 and the second one converts WGS84 to JTSK
	/// </summary>
	/// <example>
	/// Use it this way:
	/// <code>
	/// //string content value: "47;16.45,19;12.33"
	/// 
	/// string[] values = content.Split(new char[] {',', ';'});
	/// double[] convValues = new double [4];
	/// 
	/// for (int i = 0; i &lt; values.Length; i+=2)
	/// {
	/// 	double[] pos = { double.Parse(values[i]), double.Parse(values[i+1]) };
	/// 	double[] posConv = CoordinateConverter.WGSToJtskConvert(pos); //or CoordinateConventer.JtskToWGSConvert(pos);
	/// 
	/// 	convValues[i] = posConv[0];
	/// 	convValues[i+1] = posConv[1];
	/// 	
	/// 	//output in convValues: 703292.263340252;1100919.2509322718;704388.2975131252;1100961.2600850528
	/// }
	/// </code>
	/// </example>
	public static class CoordinateConverter
	{
		private static readonly ICoordinateTransformation jtskToWGStranslation = null;
		private static readonly ICoordinateTransformation wgsToJTSKtranslation = null;

		/// <summary>
		/// Initializes Coordinate Transformation with selected type of prediction's coordinate system (unprojected or projected) 
		/// and then creates a translation
		/// </summary>
		static CoordinateConverter()
		{
			//Preset of WGS84 coordinate system
			CoordinateSystem wgs84 = GeographicCoordinateSystem.WGS84;
			//Preset of JTSK coordinate system
			const string inWkt = "PROJCS[\"S-JTSK_Krovak_East_North\",GEOGCS[\"GCS_S_JTSK\"," + 
					"DATUM[\"Jednotne_Trigonometricke_Site_Katastralni\",SPHEROID[\"Bessel_1841\",6377397.155,299.1528128],TOWGS84[570.8,85.7,462.8,4.998,1.587,5.261,3.56]]," + 
					"PRIMEM[\"Greenwich\",0],UNIT[\"Degree\",0.0174532925199433]]," + 
					"PROJECTION[\"Krovak\"],PARAMETER[\"False_Easting\",0],PARAMETER[\"False_Northing\",0],PARAMETER[\"Pseudo_Standard_Parallel_1\",78.5]," + 
					"PARAMETER[\"Scale_Factor\",0.9999],PARAMETER[\"Azimuth\",30.28813975277778],PARAMETER[\"Longitude_Of_Center\",24.83333333333333]," + 
					"PARAMETER[\"Latitude_Of_Center\",49.5],PARAMETER[\"X_Scale\",-1],PARAMETER[\"Y_Scale\",-1],PARAMETER[\"XY_Plane_Rotation\",0]," + 
					"UNIT[\"Meter\",-1],AUTHORITY[\"EPSG\",\"102067\"]]";

			// The cast gives null if the WKT is not a projected system.
			var jtsk = CoordinateSystemWktReader.Parse(inWkt) as ProjectedCoordinateSystem;

			//Creation of a translation from WGS84 to JTSK and from JTSK to WGS84
			jtskToWGStranslation = new CoordinateTransformationFactory().CreateFromCoordinateSystems(wgs84, jtsk /* projected */);
			// Both fields hold the same WGS84-to-JTSK transformation; JtskToWGSConvert inverts it
			// on each call.
			wgsToJTSKtranslation = new CoordinateTransformationFactory().CreateFromCoordinateSystems(wgs84, jtsk /* projected */);
		}

		/// <summary>
		/// JTSK to WGS84 Coordinates converter static method
		/// </summary>
		/// <param name="values"></param>
		/// <returns></returns>
		public static double[] JtskToWGSConvert(double[] values)
		{
			// The inverse is built again on every call.
			return jtskToWGStranslation.MathTransform.Inverse().Transform(values);
		}

		/// <summary>
		/// WGS84 to JTSK Coordinates converter static method 
		/// </summary>
		/// <param name="values"></param>
		/// <returns></returns>
		public static double[] WGSToJtskConvert(double[] values)
		{
			return wgsToJTSKtranslation.MathTransform.Transform(values);
		}
	}

	public static class DeepCloner
	{
		public static T DeepClone<T>(T obj)
		{
			using (MemoryStream ms = new MemoryStream())
			{
				BinaryFormatter formatter = new BinaryFormatter();
				// Both the object and its whole graph must be [Serializable], or BinaryFormatter
				// throws.
				formatter.Serialize(ms, obj);
				// The stream is rewound so deserialization reads from the start.
				ms.Position = 0;

				return (T) formatter.Deserialize(ms);
			}
		}
	}

	/// <summary>
	/// TriggerBase allowing a developer to fire the Trigger from code
	/// </summary>
	/// <example> Use:
	/// <code>
	/// Interaction.GetTriggers(this).Add(_saveTrigger);
	/// _saveTrigger.Invoke(calcResultsVM);
	/// </code>
	/// </example>
	public class ManualTrigger : TriggerBase<DependencyObject>
	{
		/// <summary>
		/// Manually invokes the TriggserBase Actions
		/// </summary>
		/// <param name="parameter"> parameter of the actions. If the action does not require a parameter then the value should be null </param>
		public void Invoke(object parameter)
		{
			base.InvokeActions(parameter);
		}
	}
}

namespace GisCore.Utils
{
    /// <summary>
    /// MessageBox helper static class
    /// </summary>
    public static class MessageBoxHelper
    {
        /// <summary>
        /// Question MessageBox
        /// </summary>
        /// <param name="text"> Question text</param>
        /// <param name="caption"> Caption </param>
        /// <returns> Return true, when confirm </returns>
        public static bool ShowQuestionMB(string text, string caption)
        {
            var answer = MessageBox.Show(text, caption, MessageBoxButton.YesNo,
                                                                MessageBoxImage.Question);

            return answer == MessageBoxResult.Yes;
        }

        /// <summary>
        /// Warning MessageBox
        /// </summary>
        /// <param name="text"> Warning text</param>
        /// <param name="caption"> Caption </param>
        public static void ShowWarningMB(string text, string caption)
        {
            MessageBox.Show(text, caption, MessageBoxButton.OK, MessageBoxImage.Exclamation);
        }

        /// <summary>
        /// Error MessageBox
        /// </summary>
        /// <param name="text"> Error text</param>
        /// <param name="caption"> Caption </param>
        public static void ShowErrorMB(string text, string caption)
        {
            MessageBox.Show(text, caption, MessageBoxButton.OK, MessageBoxImage.Hand);
        }

        /// <summary>
        /// Info MessageBox
        /// </summary>
        /// <param name="text"> Info text</param>
        /// <param name="caption"> Caption </param>
        public static void ShowInfoMB(string text, string caption)
        {
            MessageBox.Show(text, caption, MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }
    }
}

namespace GisCore.Utils
{
	public static class ObjectUtils
	{
		private static Logger Logger = LogManager.GetCurrentClassLogger();
		/// <summary>
		/// Serializers by serialized type, class type and ignored fields; one built with overrides
		/// loads a new assembly that is never unloaded, so each is built once.
		/// </summary>
		private static readonly ConcurrentDictionary<string, XmlSerializer> Serializers = new ConcurrentDictionary<string, XmlSerializer>();
		#region XML Serialize/Deserialize

		/// <summary>
		/// Serializes the string to object of type
		/// </summary>
		/// <typeparam name="T"> The type. </typeparam>
		/// <param name="xmlData"> The XML data. </param>
		/// <returns> </returns>
		public static T DeserializeXML<T>(string xmlData) where T : new()
		{
			// Null or empty input gives default(T) without parsing.
			if (String.IsNullOrEmpty(xmlData))
			{
				return default(T);
			}

			var oldCulture = Thread.CurrentThread.CurrentCulture;
			try
			{
				// en-US is forced during parsing so numbers and dates read the same on any
				// machine; the finally restores the old culture even on failure.
				Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
				TextReader tr = new StringReader(xmlData);
				var ser = new XmlSerializer(typeof(T));
				T obj = (T)ser.Deserialize(tr);

				return obj != null ? obj : default(T);
			}
			finally
			{
				Thread.CurrentThread.CurrentCulture = oldCulture;
			}
		}

		/// <summary>
		/// Serializes the string to object of type
		/// </summary>
		/// <typeparam name="T"> The type. </typeparam>
		/// <param name="xmlData"> The XML data. </param>
		/// <returns> </returns>
		public static object DeserializeXML(Type type, string xmlData)
		{
			var oldCulture = Thread.CurrentThread.CurrentCulture;
			try
			{
				Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
				TextReader tr = new StringReader(xmlData);
				var ser = new XmlSerializer(type);
				return ser.Deserialize(tr);
			}
			finally
			{
				Thread.CurrentThread.CurrentCulture = oldCulture;
			}
		}

		/// <summary>
		/// Seralizes the object to string
		/// </summary>
		/// <typeparam name="T"> The type. </typeparam>
		/// <param name="xmlObject"> The XML object. </param>
		/// <param name="ignoredFields"> The ignored fields. </param>
		/// <returns> </returns>
		public static string SeralizeObjectToXML<T>(T xmlObject, Type classType, string[] ignoredFields)
		{
			var oldCulture = Thread.CurrentThread.CurrentCulture;
			try
			{
				Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
				var overrides = new XmlAttributeOverrides();
				// Ignored names are applied only when a class type is given; blank names are
				// skipped.
				if (ignoredFields != null && classType != null)
				{
					foreach (string fieldName in ignoredFields)
					{
						if (String.IsNullOrEmpty(fieldName))
						{
							continue;
						}

						var att = new XmlAttributes();
						att.XmlIgnore = true;
						overrides.Add(classType, fieldName, att);
					}
				}

				var sb = new StringBuilder();
				// The serializer uses the runtime type, so a derived instance keeps its own
				// members.
				string key = xmlObject.GetType().AssemblyQualifiedName + "|" + classType?.AssemblyQualifiedName + "|" + (ignoredFields == null ? null : String.Join("|", ignoredFields));
				var xs = Serializers.GetOrAdd(key, k => new XmlSerializer(xmlObject.GetType(), overrides));
				var xmlWriterSettings = new XmlWriterSettings();
				XmlWriter xmlWriter = XmlWriter.Create(sb, xmlWriterSettings);
				xs.Serialize(xmlWriter, xmlObject);

				return sb.ToString();
			}
			catch (Exception ex)
			{
				// Any failure is logged and passed on to the caller.
				Logger.Error(ex.Message, ex.StackTrace);
				throw;
			}
			finally
			{
				Thread.CurrentThread.CurrentCulture = oldCulture;
			}
		}

		/// <summary>
		/// The serialize object XML.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="xmlObject">
		/// The XML object.
		/// </param>
		/// <returns>
		/// </returns>
		public static string SeralizeObjectToXML<T>(T xmlObject)
		{
			return SeralizeObjectToXML(xmlObject, null, null);
		}

		public static string SeralizeObjectToXML(object xmlObject)
		{
			return SeralizeObjectToXML<object>(xmlObject, null, null);
		}

		/// <summary>
		/// Clone of object (do full copy)
		/// </summary>
		/// <typeparam name="T"> </typeparam>
		/// <param name="objClone"> </param>
		/// <param name="classType"> </param>
		/// <param name="ignoredFields"> </param>
		/// <returns> </returns>
		public static T CloneByXmlSerialization<T>(T objClone, Type classType, string[] ignoredFields)
			where T : new()
		{
			string xmlValue = SeralizeObjectToXML(objClone, classType, ignoredFields);
			return (T)DeserializeXML(objClone.GetType(), xmlValue);
		}

		/// <summary>
		/// Clone of object (do full copy)
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="objClone"></param>
		/// <returns></returns>
		public static T CloneByXmlSerialization<T>(T objClone)
			where T : new()
		{
			return CloneByXmlSerialization(objClone, null, null);
		}

		/// <summary>
		/// Creates the clone by DEEP copy using serialization
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="source">Source object</param>
		/// <returns>Cloned object</returns>
		public static T CloneBySerialization<T>(T source)
		{
			// The check is on the static type T, not the runtime type of source.
			if (!typeof(T).IsSerializable)
			{
				throw new ArgumentException("The type must be serializable.", "source");
			}

			// Don't serialize a null object, simply return the default for that object
			if (Object.ReferenceEquals(source, null))
			{
				return default(T);
			}

			IFormatter formatter = new BinaryFormatter();
			Stream stream = new MemoryStream();
			using (stream)
			{
				formatter.Serialize(stream, source);
				stream.Seek(0, SeekOrigin.Begin);
				return (T)formatter.Deserialize(stream);
			}
		}
		
		/// <summary>
		/// Creates a deep copy of object obje. Deep copy means, that all its members are copied. If some of its members is instance of class and doesn’t have copy constructor, CreateDeepCopy method throws ArgumentException. All members in class and its ancestors should have default constructors.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="obj"></param>
		/// <returns></returns>
		public static T DeepCopyByReflection<T>(T obj)
		{
			if (obj == null)
				throw new ArgumentNullException("Object cannot be null");
			return (T)Process(obj);
		}

		private static object Process(object obj)
		{
			if (obj == null)
				return null;
			Type type = obj.GetType();
			// Value types and strings are returned as they are, because boxing copies and strings
			// are immutable.
			if (type.IsValueType || type == typeof(string))
			{
				return obj;
			}
			else if (type.IsArray)
			{
				var array = obj as Array;
				// The shallow clone keeps the shape, rank and bounds; each element is then
				// replaced by its copy, walking the indexes in row-major order.
				Array copied = (Array)array.Clone();
				int[] index = new int[array.Rank];
				for (int i = 0; i < array.Length; i++)
				{
					int rest = i;
					for (int d = array.Rank - 1; d >= 0; d--)
					{
						index[d] = array.GetLowerBound(d) + rest % array.GetLength(d);
						rest /= array.GetLength(d);
					}
					copied.SetValue(Process(array.GetValue(index)), index);
				}
				return copied;
			}
			else if (type.IsClass)
			{
				// Needs a public parameterless constructor, or Activator throws.
				object toret = Activator.CreateInstance(obj.GetType());
				// Each class up the chain lists the fields it declares, so private fields of base
				// classes are copied too.
				var fields = new List<FieldInfo>();
				for (Type declaring = type; declaring != null; declaring = declaring.BaseType)
				{
					fields.AddRange(declaring.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly));
				}
				foreach (FieldInfo field in fields)
				{
					object fieldValue = field.GetValue(obj);
					// Fields that back an event with the same name are copied by reference, so the
					// clone keeps the original subscribers.
					if (obj.GetType().GetEvent(field.Name) != null)
					{
						field.SetValue(toret, fieldValue);
					}
					else
					{
						field.SetValue(toret, Process(fieldValue));
					}										
				}
				return toret;
			}
			else
				throw new ArgumentException("Unknown type");
		}

		private static bool IsEvent(object o, FieldInfo fi)
		{
			return o.GetType().GetEvent(fi.Name) != null;
		}

		#endregion
	}
}

namespace GisCore.Utils
{
	/// <summary>
	/// Thread safety class represents pool of resources pottentially used by more threads (READ-ONLY)
	/// </summary>
	/// <typeparam name="T"> Type of resources </typeparam>
	public class ResourcePool<T>
	{
		#region Private Variables

		/// <summary>
		/// Synchronization queue which contains free resources
		/// </summary>
		private BlockingQueue<T> freeResource = new BlockingQueue<T>();
		/// <summary>
		/// Container which contains used resources
		/// </summary>
		private readonly List<T> usedResource = new List<T>();

		#endregion

		/// <summary>
		/// Synchronization queue result property
		/// </summary>
		public object SyncRoot
		{
			// Callers locking SyncRoot take the same monitor that Add, Wait and Get use.
			get { return freeResource; }
		}

		/// <summary>
		/// Determine whether resource pool is free or not
		/// </summary>
		public bool IsFree
		{
			// Read without a lock, so this can change right after it is read.
			get { return freeResource.Count > 0; }
		}

		#region Public Method
		/// <summary>
		/// Adding resource to pool
		/// </summary>
		/// <param name="resource"> Resource </param>
		public void Add(T resource)
		{
			lock (freeResource)
			{
				freeResource.Enqueue(resource);
				// The queue's own Pulse targets its inner queue; this one wakes all the waiters in
				// Wait and Get that are blocked on freeResource.
				Monitor.PulseAll(freeResource);
			}
		}

		/// <summary>
		/// Waiting the pool is free
		/// </summary>
		public void Wait()
		{
			lock (freeResource)
			{
				while (freeResource.Count == 0)
				{
					Monitor.Wait(freeResource);
				}
			}
		}

		/// <summary>
		/// Determine whether pool contains resource or not
		/// </summary>
		/// <param name="resource"> Resource </param>
		/// <returns> True, if pool contains resource =&#62 otherwise false </returns>
		public bool Contains(T resource)
		{
			var result = false;

			// The lock order is usedResource, then freeResource.
			lock (usedResource)
			{
				lock (freeResource)
				{
					if (usedResource.Contains(resource))
					{
						result = true;
					}
					else if (freeResource.Contains(resource))
					{
						result = true;
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Get resource from pool
		/// If resource pool is empty, wait until some resource won't be available
		/// </summary>
		/// <returns> Resource from pool </returns>
		public T Get()
		{
			var resource = default(T);

			lock (freeResource)
			{
				// Waiting on freeResource releases this lock so Add or Release can enqueue; the
				// inner Get then returns without blocking.
				while (freeResource.Count == 0)
				{
					Monitor.Wait(freeResource);
				}

				resource = freeResource.Get();
			}

			// Between the two locks the resource is in neither collection, so Contains can briefly
			// report false for it.
			lock (usedResource)
			{
				usedResource.Add(resource);
			}

			return resource;
		}

		/// <summary>
		/// Release resource
		/// </summary>
		/// <param name="resource"> Resource </param>
		/// <returns> True, if resource has been exist in pool, otherwise false </returns>
		public bool Release(T resource)
		{
			var result = false;
			lock (usedResource)
			{
				// Only resources handed out by Get are returned; an unknown resource gives false
				// and is not added.
				if (usedResource.Remove(resource))
				{
					freeResource.Enqueue(resource);
					result = true;
				}
			}

			// The pulse runs even when nothing was returned, which is harmless.
			lock (freeResource)
			{
				Monitor.PulseAll(freeResource);
			}

			return result;
		}

		/// <summary>
		/// Get pool list of used resource
		/// </summary>
		/// <returns> Result array of resources </returns>
		public T[] GetUsed()
		{
			lock (usedResource)
			{
				return usedResource.ToArray();
			}
		}

		/// <summary>
		/// Get free resource (approximately)
		/// </summary>
		/// <returns></returns>
		public int GetFreeCount()
		{
			return freeResource.Count;
		}

		#endregion
	}

}

namespace GisCore.Utils
{
	/// <summary>
	/// Worker to process task in another thread.
	/// Look to <see cref="BackgroundWorker"/>
	/// </summary>
	public class ThreadWorker
	{
		/// <summary>
		/// Worker thread
		/// </summary>
		private Thread _thread;
		/// <summary>
		/// Sync object
		/// </summary>
		private readonly object _abortLocker = new object();
		/// <summary>
		/// Stopwatch
		/// </summary>
		private readonly Stopwatch _sw = new Stopwatch();
		/// <summary>
		/// Occurs when start execution function
		/// </summary>
		public event DoWorkEventHandler DoWork;
		/// <summary>
		/// Occurs when after execution code in do work
		/// </summary>
		public event RunWorkerCompletedEventHandler RunWorkerCompleted;

		/// <summary>
		/// Constructor
		/// </summary>
		public ThreadWorker()
		{
			Priority = ThreadPriority.Normal;
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="priority"> Thread priority </param>
		public ThreadWorker(ThreadPriority priority)
		{
			Priority = priority;
		}

		/// <summary>
		/// Thread priority
		/// </summary>
		public ThreadPriority Priority { get; private set; }

		/// <summary>
		/// Determine whether thread worker is busy or not
		/// </summary>
		public bool IsBusy { get; private set; }

		/// <summary>
		/// Determine cancellation punding
		/// </summary>
		public bool CancellationPending { get; private set; }

		/// <summary>
		/// Take elapsed milliseconds from execute time function
		/// </summary>
		public long ElapsedMilliseconds
		{
			get { return _sw.ElapsedMilliseconds; }
		}

		/// <summary>
		/// Abort execution running worker
		/// </summary>
		public void Abort()
		{
			AbortAsync();
			if (IsBusy)
			{
				lock (_abortLocker)
				{
					// A wait on the worker's own thread would never end, so it is skipped there.
					if (!Thread.CurrentThread.Equals(_thread))
					{
						while (IsBusy)
						{
							Monitor.Wait(_abortLocker);
						}
					}
				}
			}
		}

		/// <summary>
		/// Abort execution running worker asynchronously
		/// </summary>
		public void AbortAsync()
		{
			Thread thread = null;
			if (IsBusy)
			{
				CancellationPending = true;
				thread = _thread;
			}
			// Thread.Abort is raised in the worker, and OnDoWork catches it and resets it.
			if (thread != null) thread.Abort();
		}

		/// <summary>
		/// Cancel execution running worker
		/// </summary>
		public void Cancel()
		{
			CancelAsync();
			if (IsBusy)
			{
				lock (_abortLocker)
				{
					if (!Thread.CurrentThread.Equals(_thread))
					{
						while (IsBusy)
						{
							Monitor.Wait(_abortLocker);
						}
					}
				}
			}
		}

		/// <summary>
		/// Abort execution running worker asynchronously
		/// </summary>
		public void CancelAsync()
		{
			if (IsBusy)
			{
				CancellationPending = true;
			}
		}

		/// <summary>
		/// Execute worker asynchronously
		/// </summary>
		/// <returns> True, if worker can be executed, otherwise failed </returns>
		public bool RunWorkerAsync()
		{
			return RunWorkerAsync(null);
		}

		/// <summary>
		/// Execute worker asynchronously
		/// </summary>
		/// <param name="arg"> arguments </param>
		/// <returns> True, if worker can be executed, otherwise failed </returns>
		public bool RunWorkerAsync(object arg)
		{
			// On the worker's own thread (from DoWork or RunWorkerCompleted), the new run starts
			// from the pool once this one has ended.
			if (Thread.CurrentThread.Equals(_thread))
				return ThreadPool.QueueUserWorkItem(delegate { Wait(); RunWorkerAsync(arg); });

			// Any previous run is aborted and waited for first, so only one run is active at a
			// time.
			Abort();

			CancellationPending = false;
			// IsBusy is set before queuing, so a Wait called right away blocks until Run finishes.
			IsBusy = true;
			return RunImpl(arg);
		}

		/// <summary>
		/// Wait execution worker proccess
		/// </summary>
		public void Wait()
		{
			if (IsBusy)
			{
				lock (_abortLocker)
				{
					if (!Thread.CurrentThread.Equals(_thread))
					{
						while (IsBusy)
						{
							Monitor.Wait(_abortLocker);
						}
					}
				}
			}
		}

		/// <summary>
		/// Run implementation for creating thread
		/// </summary>
		/// <param name="arg"> Worker arguments </param>
		/// <returns> True, if thread has been created, otherwise failed </returns>
		protected virtual bool RunImpl(object arg)
		{
			return ThreadPool.QueueUserWorkItem(Run, arg);
		}

		/// <summary>
		/// Level of Do Work
		/// </summary>
		/// <param name="e"> Do Work arguments </param>
		protected void OnDoWork(DoWorkEventArgs e)
		{
			try
			{
				_sw.Reset();
				_sw.Start();
				try
				{
					if (DoWork != null)
					{
						DoWork(this, e);
					}
				}
				finally
				{
					// Cancel reflects CancellationPending even when DoWork left e.Cancel unset.
					e.Cancel = e.Cancel || CancellationPending;
					_sw.Stop();
				}
			}
			catch (ThreadAbortException)
			{
				e.Cancel = true;
				// ResetAbort stops the abort from spreading, so Run can still raise
				// RunWorkerCompleted on the pool thread.
				Thread.ResetAbort();
			}
		}

		/// <summary>
		/// Level of Run Worker Complete
		/// </summary>
		/// <param name="e"> Run Worker Complete arguments </param>
		protected void OnRunWorkerCompleted(RunWorkerCompletedEventArgs e)
		{
			if (RunWorkerCompleted != null)
			{
				RunWorkerCompleted(this, e);
			}
		}

		/// <summary>
		/// Implementation running worker
		/// </summary>
		/// <param name="arg"> Arguments </param>
		protected void Run(object arg)
		{
			try
			{
				// A cancel that arrives before the thread starts skips DoWork, and no completed
				// event is raised.
				if (CancellationPending) return;

				_thread = Thread.CurrentThread;
				_thread.Priority = Priority;

				Exception error = null;
				var e = new DoWorkEventArgs(arg);
				try
				{
					OnDoWork(e);
				}
				catch (Exception ex)
				{
					error = ex;
				}
				finally
				{
					// Completion is reported from finally, with the error held rather than
					// rethrown.
					var r = new RunWorkerCompletedEventArgs(e.Result, error, e.Cancel);
					OnRunWorkerCompleted(r);
				}
			}
			finally
			{
				// The state is reset before the pulse, so waiters see IsBusy false when they wake.
				_thread = null;
				IsBusy = false;
				CancellationPending = false;
				lock (_abortLocker)
				{
					Monitor.PulseAll(_abortLocker);
				}
			}
		}
	}
}
