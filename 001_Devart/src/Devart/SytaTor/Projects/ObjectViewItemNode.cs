using System;
using Devart.Shell;
using Devart.Shell.Repository;
using Devart.Shell.Utils;

namespace Devart.SytaTor.Projects
{
	/// <summary>
	/// ObjectViewItemNode is a node, which represents a database object declaration in the ObjectViewer window.
	/// </summary>
	public class ObjectViewItemNode : ObjectViewItemNodeBase
	{
		/// <summary>
		/// Returns a value indicating whether the node is a leaf always
		/// </summary>
		public static bool IsLeafNodeType(IDeclaration declaration)
		{
			// Column, attribute, variable and label declarations have no children; every other
			// declaration type can be expanded.
			switch (declaration.Type)
			{
				case DeclarationType.IdColumn:
				case DeclarationType.IdObjectColumn:
				case DeclarationType.IdXmlColumn:
				case DeclarationType.IdTypeAttribute:
				case DeclarationType.IdPackedVariable:
				case DeclarationType.IdVariable:
				case DeclarationType.IdCursorColumn:
				case DeclarationType.IdCLRColumn:
				case DeclarationType.IdLabel:
					return true;
			}
			return false;
		}

		public ObjectViewItemNode(IDeclaration declaration)
			: base(declaration)
		{
			// When the base leaves Object null, IsAlwaysLeaf keeps its default and the type check
			// is skipped.
			if (Object != null)
			{
				this.IsAlwaysLeaf = IsLeafNodeType(declaration);
			}
		}

		/// <summary>
		/// Gets a tooltip of a node.
		/// </summary>
		public override string ToolTip
		{
			get
			{
				// A fake method gets no "%p" part, so its tooltip shows only type and name without
				// the parameter list.
				if (((Declaration)Object).IsFakeMethod)
				{
					return Object.GetInfoText("%t %f");
				}
				return Object.GetInfoText("%t %f%p");
			}
		}

		/// <summary>
		/// Gets a text of a node.
		/// </summary>
		public override string Text
		{
			get
			{
				// Fake methods show their bare name; every other declaration shows name plus the
				// "%p" part.
				if (((Declaration)Object).IsFakeMethod)
				{
					return Object.Name;
				}
				return Object.GetInfoText("%n%p");
			}
		}
	}
}
