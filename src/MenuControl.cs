using System;
using System.Windows;
using System.ComponentModel.Composition;
using NLog;

namespace GisCore
{
	/// <summary>
	/// Implemetation of menu control
	/// </summary>
	[InheritedExport]
	[PartCreationPolicy(CreationPolicy.Shared)]
	public abstract class MenuControl : IPartImportsSatisfiedNotification
	{
		/// <summary>
		/// Path elements separator
		/// </summary>
		public const string PATH_SEPARATOR = "/";

		/// <summary>
		/// Lock object for the double-checked initialization in SetRegistration.
		/// </summary>
		private volatile object _locker = new object();
		private volatile bool _isInitialized;

		private FrameworkElement _control;
		private MenuControlRegistration _registration;

		private static readonly Logger logger = LogManager.GetCurrentClassLogger();

		/// <summary>
		/// Get registration control implementation
		/// </summary>
		/// <returns></returns>
		protected abstract FrameworkElement GetRegistrationControl();

		/// <summary>
		/// Get registration menu control info
		/// </summary>
		/// <returns></returns>
		protected abstract MenuControlRegistration GetRegistration();

		/// <summary>
		/// Called when all imports have been satisfied, before any exports are accessed or exported
		/// to the MEF framework.
		/// </summary>
		public void OnImportsSatisfied()
		{
			// MEF calls this once the imports are set, so the abstract getters can use imported
			// members here.
			SetRegistration();
		}

		/// <summary>
		/// Determinates whether path is rooted or not
		/// </summary>
		/// <param name="path"></param>
		/// <returns></returns>
		public static bool IsRooted(string path)
		{
			// Null, empty and a lone separator all count as the root, e.g. "" and "/" are rooted,
			// "/Tools" is not.
			return String.IsNullOrEmpty(path) || path == PATH_SEPARATOR;
		}

		public static string[] PathElements(string path)
		{
			// Empty segments are dropped, so "/Tools//Map/" gives ["Tools", "Map"] and null gives
			// an empty array.
			return (path == null) ? new string[0] : path.Split(new [] { PATH_SEPARATOR }, StringSplitOptions.RemoveEmptyEntries);
		}

		/// <summary>
		/// Control by this menu item
		/// </summary>
		public FrameworkElement Control
		{
			get
			{
				// Access before MEF composition is logged but still served: SetRegistration below
				// builds the values lazily.
				if (!_isInitialized)
					logger.Error("OnImportsSutisfied has not been called");
				SetRegistration();
				return _control;
			}
		}

		/// <summary>
		/// Control registration
		/// </summary>
		public MenuControlRegistration Registration
		{
			get
			{
				if (!_isInitialized)
					logger.Error("OnImportsSutisfied has not been called");
				SetRegistration();

				return _registration;
			}
		}

		/// <summary>
		/// Determinates whether path is rooted or not
		/// </summary>
		/// <returns></returns>
		public bool IsRooted()
		{
			return IsRooted(Registration.Path);
		}

		public string[] PathElements()
		{
			return PathElements(Registration.Path);
		}

		private void SetRegistration()
		{
			if (!_isInitialized)
			{
				lock (_locker)
				{
					// Second check inside the lock so that concurrent callers create the control
					// and registration only once.
					if (!_isInitialized)
					{
						_control = GetRegistrationControl();
						_registration = GetRegistration();
						// Set last, so a reader that sees true also sees both fields assigned.
						_isInitialized = true;
					}
				}
			}
		}
	}
}
