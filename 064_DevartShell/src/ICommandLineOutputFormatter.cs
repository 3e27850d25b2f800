/*
 * Builder-style contract for composing command-line output: each Append method returns a formatter
 * so calls can be chained, and FormatOptionsDescription renders an option-to-description map plus
 * samples as a string.
 */
using System;

namespace Devart.Shell
{

	public interface ICommandLineOutputFormatter
	{
		// Methods
		ICommandLineOutputFormatter Append(string message);
		ICommandLineOutputFormatter AppendFormat(IFormatProvider formatProvider, string format,
			params object[] args);
		ICommandLineOutputFormatter AppendFormat(string format, params object[] args);
		ICommandLineOutputFormatter AppendLine();
		ICommandLineOutputFormatter AppendLine(string message);

		string FormatOptionsDescription(System.Collections.Generic.IDictionary<string, string> options, string samples);

		string ToString();
	}
}
