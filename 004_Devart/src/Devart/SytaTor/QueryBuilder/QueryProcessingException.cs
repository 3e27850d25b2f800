/*
 * Builds its message from the CannotFindObject resource, using the given text and
 * GlossaryRes.Design.
 */
using Devart.Shell;

namespace Devart.SytaTor.QueryBuilder
{
	internal class QueryProcessingException : MessageException
	{
		public QueryProcessingException(string message)
			: base(string.Format(QueryBuilderSR.CannotFindObject, message, GlossaryRes.Design))
		{
		}
	}
}
