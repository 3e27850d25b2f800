/*
 * A tree node for the refactor preview that stands for a category, a file or the declaration root.
 * Its moniker comes from a settable document moniker, and its optional flags pick the declaration
 * icon in RenameController.
 */
using Devart.SytaTor.ZalbeLia.Refactor.Rename.Models;
using Devart.Shell.Common;

namespace Devart.SytaTor.ZalbeLia.Refactor
{
	internal class DeclarationNode : ContentProvidingRefactorTreeNode
	{
		#region Fields
		private readonly RefactorNodeType nodeType;
		private string documentMoniker;
		private readonly BitSet flags;
		#endregion

		public DeclarationNode(string name, RefactorTreeNode parent = null, RefactorNodeType nodeType = RefactorNodeType.Category, BitSet flags = null)
			: base(name, null, parent)
		{
			this.nodeType = nodeType;
			this.flags = flags;
		}

		#region Properties
		/// <summary>
		/// Hides the base Name so that it has a public setter. RenameController renames the
		/// declarations root this way, and also renames empty strings and comments roots.
		/// </summary>
		public new string Name
		{
			get { return base.Name; }
			set { base.Name = value; }
		}

		/// <summary>
		/// Returns DocumentMoniker, which stays null until a caller assigns it.
		/// </summary>
		public override string Moniker
		{
			get { return DocumentMoniker; }
		}

		public RefactorNodeType NodeType
		{
			get { return nodeType; }
		}

		public string DocumentMoniker
		{
			get { return documentMoniker; }
			set { documentMoniker = value; }
		}

		public BitSet Flags
		{
			get { return flags; }
		}
		#endregion
	}
}
