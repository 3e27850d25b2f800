/*
 * Reports an encoding and end-of-line string through out parameters.
 */
using Devart.Shell.Compare;
using System.Text;

namespace Devart.Shell.TextCompare
{
	public interface IEncodingProvider
	{
		void GetEncodingInfo(out Encoding encoding, out string eol);
	}
}
