/*
 * Holds one creatable document entry in the new-item tree, adding factory identity, icons, initial
 * view, name pattern, extension and resource assembly to the base node.
 */
#region

using System;
using System.Diagnostics;

#endregion

namespace Devart.Shell.NewItemForm
{
	[DebuggerDisplay("{Name}")]
	internal class DocumentNode : Node
	{
		public Guid FactoryId { get; set; }

		public string IconLarge { get; set; }

		public string IconSmall { get; set; }

		public string InitialView { get; set; }

		public string Pattern { get; set; }

		public string Extension { get; set; }

		public string ResourceAssembly { get; set; }
	}
}
