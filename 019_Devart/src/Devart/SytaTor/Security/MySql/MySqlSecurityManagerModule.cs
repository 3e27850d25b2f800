/*
 * Specializes the security manager module for MySQL by supplying its module and tool window
 * identifiers from Constants and choosing the context prefix per IDE type.
 */
using System;
using System.Runtime.InteropServices;
using Devart.SytaTor;
using Devart.SytaTor.Security;
using Devart.Shell;

namespace Devart.SytaTor.Security.MySql
{
	/// <summary>
	/// Module of the Security Manager
	/// </summary>
	[Module("EC421EAB-104B-4CDD-A2A9-D1C9BF5981B5", false, Feature = "SecurityManager")]
	[Guid("EC421EAB-104B-4CDD-A2A9-D1C9BF5981B5")]
	internal class MySqlSecurityManagerModule : SecurityManagerModule
	{
		protected override Guid ModuleId
		{
			get { return Constants.MySqlSecurityManagerModuleGuid; }
		}

		protected override Guid ToolWindowId
		{
			get { return Constants.MySqlSecurityManagerToolWindowGuid; }
		}

		protected override string ContextPrefix
		{
			get
			{
				// Only when the shell reports the BDE IDE type is the fixed "MySql" prefix used;
				// any other IDE keeps the base class prefix.
				return Shell.ServiceManager.Shell.IdeType == IdeType.BDE ? "MySql" : base.ContextPrefix;
			}
		}
	}
}
