/*
 * Abstract base for requests that send a body. Subclasses supply the method name, a stream for a
 * single row and a stream for a batch, and they share one UTF-8 encoding.
 */
using Devart.Data;
using System.IO;

namespace Devart.Data.Marketo
{
	abstract class RequestBody : Devart.Data.Marketo.ColumnPairWrapper
	{
		protected static System.Text.Encoding Utf8 =  System.Text.Encoding.UTF8;

		public abstract string GetMethodName();
		public abstract Stream GetRequestStream(IParameterCollection row);
		public abstract Stream GetBatchStream(IReadOnlyParameterCollection pp, out int length);

		public RequestBody(MarketoObject descr)
			: base(descr)
		{
		}
	}
}
