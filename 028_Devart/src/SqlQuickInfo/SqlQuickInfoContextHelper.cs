using Devart.SytaTor;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.ZalbeLia;

namespace SqlQuickInfo
{
	/// <summary>
	/// Represents a helper responsible for detecting objects and provides hints.
	/// </summary>
	internal class SqlQuickInfoContextHelper : Devart.SytaTor.ZalbeLia.QuickInfoContextHelper
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="SqlQuickInfoContextHelper"/> class.
		/// </summary>
		/// <param name="controller">An instance of the class that implements the IZalbeLiaController interface.</param>
		/// <param name="nameConverter">The name converter.</param>
		public SqlQuickInfoContextHelper(IZalbeLiaController controller, Devart.SytaTor.ISchemaObjectNameConverter nameConverter)
			: base(controller, nameConverter)
		{
		}

		/// <summary>
		/// Creates the QuickInfoContextHelper state.
		/// </summary>
		/// <param name="syntaxSchema">The syntax schema.</param>
		/// <returns>The QuickInfoContextHelper state.</returns>
		public override Devart.SytaTor.ZalbeLia.IContextDetectorState CreateState(Devart.SytaTor.LanguageService.ISyntaxSchema syntaxSchema)
		{
			// The cast uses "as", so a schema of another type reaches the state as null rather
			// than throwing; the member-list helper casts directly instead.
			SqlSyntaxSchema sqlSyntaxSchema = syntaxSchema as SqlSyntaxSchema;
			// The delegate is a factory, so each identifier the stack state opens gets its own
			// fresh look-ahead state sharing the one schema.
			return new Devart.SytaTor.ZalbeLia.IdentifiersStackState(sqlSyntaxSchema, delegate() { return new LookAheadStates.DoubleColonLookAheadState(sqlSyntaxSchema); });
		}
	}
}
