using Devart.SytaTor;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.Lexer;
using Devart.SytaTor.ZalbeLia;
using Devart.Shell.LanguageService;


namespace MemberListStates
{
	/// <summary>
	/// Represents a helper responsible for detecting objects and provides MemberList info.
	/// </summary>
	internal class SqlMemberListContextHelper : Devart.SytaTor.ZalbeLia.MemberListContextHelper
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="SqlMemberListContextHelper"/> class.
		/// </summary>
		/// <param name="controller">An instance of the class that implements the IZalbeLiaController interface.</param>
		/// <param name="nameConverter">The name converter.</param>
		public SqlMemberListContextHelper(IZalbeLiaController controller, Devart.SytaTor.ISchemaObjectNameConverter nameConverter)
			: base(controller, nameConverter)
		{
		}

		/// <summary>
		/// Creates the MemberListContextHelper state.
		/// </summary>
		/// <param name="syntaxSchema">The syntax schema.</param>
		/// <returns>The SqlMemberListContextHelper state.</returns>
		public override Devart.SytaTor.ZalbeLia.IContextDetectorState CreateState(Devart.SytaTor.LanguageService.ISyntaxSchema syntaxSchema)
		{
			// A direct cast throws if a schema of another type is passed.
			SqlSyntaxSchema sqlSchema = (SqlSyntaxSchema)syntaxSchema;
			return new Devart.SytaTor.ZalbeLia.IdentifiersStackState(sqlSchema,
				delegate()
				{
					// Each identifier gets a new token-aware state that knows "::", ":" and
					// command tokens.
					return new CallStackItems.TokenAwareIdentifierState(sqlSchema);
				});
		}
	}
}
