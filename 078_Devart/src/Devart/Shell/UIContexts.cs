/*
 * Identifies three shell UI contexts, each by a Guid and by a string name; the class is partial,
 * so other declarations may add members.
 */
using System;
using System.Windows.Forms;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using Microsoft.VisualStudio;

namespace Devart.Shell
{
	internal static partial class UIContexts
	{
		public static readonly Guid NoProjectID			= new Guid("{ADFC4E64-0397-11D1-9F4E-00A0C911004F}");
        public static readonly Guid ProjectExistsID		= new Guid("{F1536EF8-92EC-443C-9ED7-FDADF150DA82}");
        public static readonly Guid DebugID				= new Guid("{0C8DED90-C623-49FE-A90F-E68677F263AE}");
		
		/// <summary>
		/// The string names pair with the Guid fields above once the ID suffix is dropped, for
		/// example DebugID and Debug.
		/// </summary>
		[SuppressMessage("Microsoft.Naming", "CA1722", Justification = "It corresponds to context ID.")]
		public const string NoProject		= "NoProject";
		
		[SuppressMessage("Microsoft.Naming", "CA1722", Justification = "It corresponds to context ID.")]
		public const string ProjectExists	= "ProjectExists";
		
		[SuppressMessage("Microsoft.Naming", "CA1722", Justification = "It corresponds to context ID.")]
		public const string Debug			= "Debug";
	}
}
