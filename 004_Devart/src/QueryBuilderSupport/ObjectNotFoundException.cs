using Devart.SytaTor;
using Devart.Shell;

namespace QueryBuilderSupport
{
	internal class ObjectNotFoundException : MessageException
	{
		/// <summary>
		/// Message filled with the object name and the Design glossary term.
		/// </summary>
		public ObjectNotFoundException(string objectName)
			: base(string.Format(QueryBuilderSR.CannotFindObject, objectName, GlossaryRes.Design))
		{
		}
	}
}
