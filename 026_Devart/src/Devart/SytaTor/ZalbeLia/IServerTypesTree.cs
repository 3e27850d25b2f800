using System.Collections.Generic;
using Devart.Shell;

namespace Devart.SytaTor.ZalbeLia
{
	/// <summary>
	/// Describes type tree interface.
	/// </summary>
	public interface IServerTypesTree
	{
		/// <summary>
		/// Gets root node of a tree.
		/// </summary>
		TypesTreeNode Root { get; }

		/// <summary>
		/// Gets root node of a database.
		/// </summary>
		TypesTreeNode Database { get; }

		/// <summary>
		/// Gets list of roots of custom data types.
		/// </summary>
		IList<TypesTreeNode> DataTypes { get; }

		Devart.Shell.Common.BitSet TableSourceTypes { get; }

		bool IsTableSource(IDeclaration declaration);
	}
}
