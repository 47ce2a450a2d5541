/*
 * Returns the running application's version, taken from the ClickOnce deployment when
 * network-deployed, otherwise from the entry assembly's name.
 */
using System;
using System.Deployment.Application;
using System.Reflection;

namespace GisCore.Version
{
	public static class VersionNumber
	{
		public static System.Version GetVersionNumber()
		{
			if (ApplicationDeployment.IsNetworkDeployed)
			{
				return ApplicationDeployment.CurrentDeployment.CurrentVersion;
			}
			return Assembly.GetEntryAssembly().GetName().Version;
		}
	}
}
