/*
 * Menu placement kinds, a registration record of path, index and menu kind, and a manager that
 * initializes and finds menu controls by Type.
 */
namespace GisCore
{
	using System;

	public enum MenuControlType
	{
		Menu,
		ApplicationMenu,
		MapContextMenu,
		ContextualGroup,
		MapLeftPanel,        
	}
	public struct MenuControlRegistration
	{
		public string Path;
		public int Index;
		public MenuControlType MenuType;
	}

	public interface IControlManager
	{
		void Init();
		MenuControl GetMenuControl(Type type);
	}

}
