/*
 * Implements the query builder service by passing dialog requests to the static methods of
 * QueryBuilderForm and creating a QueryBuilderControl for a given document view; it keeps no
 * state, so any instance behaves the same.
 */
using Devart.Shell;
using Devart.SytaTor;

namespace Devart.SytaTor.QueryBuilder
{
	internal class QueryBuilderManager : IQueryBuilderService
	{
        #region Public methods
		public QueryBuilderManager()
        {

        }

        public void InsertQuery(IDataConnectionSupport connectionSupport, ICodeEditor editor)
		{
			QueryBuilderForm.InsertQuery(connectionSupport, editor);
		}

		public void DesignQuery(IDataConnectionSupport connectionSupport, ICodeEditor editor, bool isSqlDbRootScriptDesign)
		{
			QueryBuilderForm.DesignQuery(connectionSupport, editor, isSqlDbRootScriptDesign);
		}

		public Devart.SytaTor.IQueryBuilder CreateQueryBuilder(IDocumentView queryBuilderDocumentView)
		{
			return new Devart.SytaTor.QueryBuilder.QueryBuilderControl(queryBuilderDocumentView);
		}
        #endregion
	}
}
