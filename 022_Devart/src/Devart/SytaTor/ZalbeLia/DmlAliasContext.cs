using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia
{
	/// <summary>
	/// Represents a class that processes an alias of a data modification language 
	/// instruction target.
	/// </summary>
	public class DmlAliasContext : CodeContext
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="DmlAliasContext" /> class.
		/// </summary>
		/// <param name="id">An ID of a code context.</param>
		public DmlAliasContext(CodeContexts id) : base(id, DeclarationType.Alias, null, TypesTree.TableSourceTypes)
		{
			// The alias here is being declared, so there is no reference to resolve.
			base.SetProperty("AnalyzeReference", false);
		}
	}
}
