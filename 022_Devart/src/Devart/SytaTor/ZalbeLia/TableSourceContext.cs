using Devart.Shell.Common;
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia
{
	/// <summary>
	/// Represents a class that processes a data source for columns.
	/// </summary>
	public class TableSourceContext : CodeContext
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="TableSourceContext" /> class.
		/// </summary>
		/// <param name="id">An ID of a code context.</param>
		/// <param name="types">Declaration types which will be displayed additionally.</param>
		public TableSourceContext(CodeContexts id, BitSet types = null) : base(id, DeclarationType.JoinClause | TypesTree.TableSourceTypes | DeclarationType.Database)
		{
			// A null types value adds nothing.
			bool flag = types != null;
			if (flag)
			{
				base.AddType(types);
			}
			base.SetProperty("IsColumnsOwner", true);
			// Offers a generated alias for the chosen source.
			base.SetProperty("AllowAliasGenerating", true);
		}
	}
}
