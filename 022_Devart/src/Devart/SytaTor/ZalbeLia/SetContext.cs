using Devart.Shell.Common;
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia
{
	/// <summary>
	/// Represents a class that processes a SET statement for local and sytaTor ZalbeLia 
	/// system variables of different types.
	/// </summary>
	public class SetContext : CodeContext
	{
		/// <summary>
		/// Aliases, columns and table objects usable on the left of SET.
		/// </summary>
		private static readonly BitSet setTypes =
			DeclarationType.Alias | DeclarationType.Column |
			DeclarationType.Variable | DeclarationType.Parameter |
			DeclarationType.Table | DeclarationType.View | DeclarationType.Database;
		/// <summary>
		/// Initializes a new instance of the <see cref="SetContext" /> class.
		/// </summary>
		/// <param name="id">An ID of a code context.</param>
		public SetContext(CodeContexts id) : base(id, setTypes, null, TypesTree.TableSourceTypes)
		{
		}
	}
}
