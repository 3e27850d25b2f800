using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using System.Runtime.CompilerServices;

namespace Devart.Shell
{
	/// <summary>
	/// A console extender that writes output as plain text.
	/// </summary>
	public class CommandLineOutputFormatter : ICommandLineOutputFormatter
	{
		#region Constants and fields

		/// <summary>
		/// The resolution of the command line, in columns.
		/// </summary>
		[SuppressMessage("Microsoft.Performance", "CA1802:UseLiteralsWhereAppropriate", Justification = "Any hard coded value on this field must be accessible to a managed library such as PowerShell.")]
		public const int ConsoleResolutionColumns = 78;

		/// <summary>
		/// Either character starts a line break in WordWrapString; a CRLF pair is skipped as two
		/// characters.
		/// </summary>
		[SuppressMessage("Microsoft.StyleCop.CSharp.MaintainabilityRules",
			"SA1401:FieldsMustBePrivate",
			Justification = "Reviewed. Suppression is OK here.")]
		private static char[] newLines = { '\r', '\n' };

		[SuppressMessage("Microsoft.StyleCop.CSharp.MaintainabilityRules",
			"SA1401:FieldsMustBePrivate",
			Justification = "Reviewed. Suppression is OK here.")]
		private static char[] whiteSpaceAndNewLines = { ' ', '\r', '\n' };

		#endregion Constants and fields

		#region Constructors and destructors

		/// <summary>
		/// Initializes a new instance of the <see cref="CommandLineOutputFormatter"/> class.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public CommandLineOutputFormatter()
		{
			this.builder = new StringBuilder();
		}

		#endregion Constructors and destructors

		#region Properties

		/// <summary>
		/// Gets the string builder.
		/// </summary>
		/// <value>The builder.</value>
		protected StringBuilder builder { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] private set; }

		#endregion Properties

		#region Methods

		/// <summary>
		/// Formats the specified format as UI.
		/// </summary>
		/// <param name="formatProvider">The format provider.</param>
		/// <param name="format">The format.</param>
		/// <param name="args">The args.</param>
		/// <returns>A <see cref="ICommandLineOutputFormatter"/> object.</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public ICommandLineOutputFormatter AppendFormat(IFormatProvider formatProvider, string format, params object[] args) 
		{
			this.builder.AppendFormat(formatProvider, format, args);
			return this;
		}

		/// <summary>
		/// Formats the specified format.
		/// </summary>
		/// <param name="format">The format.</param>
		/// <param name="args">The args.</param>
		/// <returns>A <see cref="ICommandLineOutputFormatter"/> object.</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public ICommandLineOutputFormatter AppendFormat(string format, params object[] args) 
		{
			this.builder.AppendFormat(format, args);
			return this;
		}

		/// <summary>
		/// Appends the specified string.
		/// </summary>
		/// <param name="value">The value.</param>
		/// <returns>A <see cref="ICommandLineOutputFormatter"/> object.</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public ICommandLineOutputFormatter Append(string value) 
		{
			this.builder.Append(value);
			return this;
		}

		/// <summary>
		/// Appends the end of a line to this instance.
		/// </summary>
		/// <returns>A <see cref="ICommandLineOutputFormatter"/> object.</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public virtual ICommandLineOutputFormatter AppendLine() 
		{
			this.builder.AppendLine();
			return this;
		}

		/// <summary>
		/// Appends a string followed by the end of a line to this instance.
		/// </summary>
		/// <param name="message">The message.</param>
		/// <returns>A <see cref="ICommandLineOutputFormatter"/> object.</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public virtual ICommandLineOutputFormatter AppendLine(string message) 
		{
			this.builder.AppendLine(message);
			return this;
		}

		/// <summary>
		/// Converts the value of this instance to a System.String.
		/// </summary>
		/// <returns>A string whose value is the same as this instance.</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string ToString() 
		{
			return this.builder.ToString();
		}

		/// <summary>
		/// Formats a description of the specified options.
		/// </summary>
		/// <param name="options">A sequence of option binders.</param>
		/// <param name="samples">A message containing samples describing the specified options.</param>
		/// <returns>A description of the specified options formatted for output.</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public virtual string FormatOptionsDescription(IDictionary<string, string> options, string samples) 
		{
			// The option column is as wide as the longest key, capped at 30; once one key reaches
			// the cap the scan stops. Longer keys are split across several lines by SplitString.
			var builder = new StringBuilder();
			int width = 1;

			foreach (var option in options.Keys)
			{
				int optionLength = option.Length;
				if (optionLength > width)
				{
					if (optionLength >= 30)
					{
						width = 30;
						break;
					}

					width = optionLength;
				}
			}

			// The description column gets the rest of the 78 columns after the option column and a
			// two-space gap. For example, with width 20 it is 56.
			int wrapWidth = CommandLineOutputFormatter.ConsoleResolutionColumns - "  ".Length - width;

			string spaceOption = string.Empty.PadRight(width);

			foreach (var option in options)
			{
				// Each option and its description are emitted line by line side by side until both
				// are used up; the shorter side is padded with spaces.
				bool optionWrapped = true, valueWrapped = true;
				int optionStart = 0, valueStart = 0;

				// Append a blank line after previous options.
				if (builder.Length > 0)
					builder.AppendLine();

				// We need to wrap the option over many lines if it is too long to fit on one.
				while (true)
				{
					// This call will return null once all lines are added from option.
					string optionWrappedLine = optionWrapped ? SplitString(option.Key, width, ref optionStart) : null;
					optionWrapped = optionWrappedLine != null;

					// This call will return null once all the lines are added from description.
					string valueWrappedLine = valueWrapped ? WordWrapString(option.Value, wrapWidth, ref valueStart) : null;
					valueWrapped = valueWrappedLine != null;

					// If both lines couldn't be wrapped any further then we are done.
					if (!(optionWrapped || valueWrapped))
						break;

					// Every printed row after the first starts on a new line; the check on the
					// shared builder also separates option groups.
					if (builder.Length > 0)
						builder.AppendLine();

					// We should now be able to append the option then pad with whitespace.  
					// We won't know which will be wrapped until the number of value 
					// lines being wrapped is less than the option lines being wrapped or
					// the description has been exhausted.
					builder.Append(optionWrapped ? valueWrapped ? optionWrappedLine.PadRight(width) : optionWrappedLine : spaceOption);

					// This part we add the wrapped description if one has been wrapped on this line.  
					if (valueWrapped)
						builder.Append("  ").Append(valueWrappedLine);
				}
			}

			if (!string.IsNullOrEmpty(samples))
				builder.AppendLine().AppendLine().Append(samples);

			return builder.ToString();
		}

		/// <summary>
		/// Cuts the text into fixed-width pieces with no regard for words, advancing startIndex.
		/// Returns null once the text is used up, and always on an empty string.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static string SplitString(string text, int wrapWidth, ref int startIndex)
		{
			// The remaining length of the text.
			int remainingLength = text.Length - startIndex;
			if (remainingLength <= 0)
			{
				startIndex = text.Length;
				return null;
			}

			// We should verify that wrap width is no larger than the remaining text.
			int textLength = text.Length;
			int actualWrapWidth = textLength > (startIndex + wrapWidth) ? wrapWidth : textLength - startIndex;

			string line = text.Substring(startIndex, actualWrapWidth);
			startIndex = startIndex + actualWrapWidth;

			return line;
		}

		/// <summary>
		/// Returns the next line of at most wrapWidth characters, breaking at an embedded newline
		/// first, then at the last space. Returns null when nothing remains; valueStart is advanced
		/// past the consumed text.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static string WordWrapString(string text, int wrapWidth, ref int valueStart)
		{
			// The length of the text.
			int textLength = text.Length;

			// We should verify that wrap width is no larger than the remaining text.
			int actualWrapWidth = textLength > valueStart + wrapWidth ? wrapWidth : textLength - valueStart;
			if (actualWrapWidth == 0)
			{
				valueStart = textLength;
				return null;
			}

			// Find the index of the next newline character in the text.
			int newLineIdx = text.IndexOfAny(newLines, valueStart, actualWrapWidth);
			string result = null;

			// If there is a newline then we should return the text up until that newline.
			if (newLineIdx != -1)
			{
				result = text.Substring(valueStart, newLineIdx - valueStart);
				// A lone '\n' or '\r' is skipped by one character and a CRLF pair by two.
				valueStart = newLineIdx + (text[newLineIdx] == '\r' && newLineIdx + 1 < textLength && text[newLineIdx + 1] == '\n' ? 2 : 1);
				return result;
			}

			// If it is at the end of the string then we don't need to perform wrapping at all; just return the remaining text.
			if (actualWrapWidth + valueStart >= textLength)
			{
				result = text.Substring(valueStart, actualWrapWidth);
				valueStart = textLength;
				return result;
			}

			// We would like to find the last whitespace that we come across scanning backwards from where Length 
			// (and StartIndex) currently point.
			bool reachEnd = valueStart + actualWrapWidth > textLength;
			int lastSpace = valueStart + (reachEnd ? actualWrapWidth - 1 : actualWrapWidth);

			// Since we need to search from lastSpace downto StartIndex, then 
			// the number of chars that will be searched would be calculated using the following line of code.
			newLineIdx = text.LastIndexOf(' ', lastSpace, reachEnd ? actualWrapWidth : actualWrapWidth + 1);
			if (newLineIdx != -1)
			{
				actualWrapWidth = newLineIdx - valueStart;
				result = text.Substring(valueStart, actualWrapWidth);
				// Adding one here and the width below moves valueStart past the space, so the next
				// line does not begin with it.
				valueStart = valueStart + 1;
			}
			else
			{
				// With no space in range, the word is hard-cut at the full width.
				result = text.Substring(valueStart, actualWrapWidth);
			}

			valueStart = valueStart + actualWrapWidth;
			return result;
		}

		#endregion Methods
	}
}
