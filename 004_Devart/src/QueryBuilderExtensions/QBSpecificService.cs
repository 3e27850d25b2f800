/*
 * Implements IQueryBuilderService by forwarding insert and design calls to static QueryBuilderForm
 * methods and returning a QueryBuilderControl for a document view, keeping no state.
 */
using Devart.Shell;
using Devart.SytaTor;
using Devart.SytaTor.QueryBuilder;

namespace QueryBuilderExtensions
{
    internal class QBSpecificService : IQueryBuilderService
    {
        public QBSpecificService() {
        }

        public void InsertQuery(IDataConnectionSupport c, ICodeEditor e) {
            QueryBuilderForm.InsertQuery(c, e);
        }

        public void DesignQuery(IDataConnectionSupport c, ICodeEditor e, bool f) {
            QueryBuilderForm.DesignQuery(c, e, f);
        }

        /// <summary>
        /// Each call builds a fresh control for the given view; nothing is cached or reused.
        /// </summary>
        public IQueryBuilder CreateQueryBuilder(IDocumentView c) {
            return new QueryBuilderControl(c);
        }
    }
}
