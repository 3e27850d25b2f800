/*
 * Reports a text encoding and an end-of-line string through two out parameters.
 */
using System.Text;

namespace Devart.Shell.TextCompare
{
	public interface IEncodingProvider
	{
		void GetEncodingInfo(out Encoding encoding, out string eol);
	}
}
