using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia;

namespace Devart.SytaTor.ZalbeLia.Internal
{
	/// <summary>
	/// Represents a class that processes a column of a table source.
	/// </summary>
	internal class TableSourceColumnContext : CodeContext
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="TableSourceColumnContext" /> class.
		/// </summary>
		/// <param name="id">An ID of a code context.</param>
		public TableSourceColumnContext(CodeContexts id) : base(id, DeclarationType.Column, CodeContext.TypesTree.TableSourceTypes | DeclarationType.Database, CodeContext.TypesTree.TableSourceTypes)
		{
		}
	}
}
