/*
 * Implements IQueryBuilderService by delegating to Query Builder types. The two editor actions go
 * to static QueryBuilderForm methods, and no state is kept between calls.
 */
using Devart.SytaTor;
using Devart.SytaTor.QueryBuilder;

namespace Devart.SytaTor.QueryBuilder.Integration
{
	internal class QueryBuilderService : IQueryBuilderService
	{
		/// <summary>
		/// Arguments are forwarded unchanged; any checks on them happen in QueryBuilderForm.
		/// </summary>
		public void InsertQuery(IDataConnectionSupport connectionSupport, Devart.Shell.ICodeEditor codeEditor)
		{
			QueryBuilderForm.InsertQuery(connectionSupport, codeEditor);
		}

		/// <summary>
		/// useSelection is passed unchanged to QueryBuilderForm.DesignQuery.
		/// </summary>
		public void DesignQuery(IDataConnectionSupport connectionSupport, Devart.Shell.ICodeEditor codeEditor, bool useSelection)
		{
			QueryBuilderForm.DesignQuery(connectionSupport, codeEditor, useSelection);
		}

		/// <summary>
		/// Builds a new QueryBuilderControl bound to the given view on every call, so callers own
		/// each instance.
		/// </summary>
		public IQueryBuilder CreateQueryBuilder(Devart.Shell.IDocumentView documentView)
		{
			return new QueryBuilderControl(documentView);
		}
	}
}
