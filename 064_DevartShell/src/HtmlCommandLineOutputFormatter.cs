using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using System.Runtime.CompilerServices;

namespace Devart.Shell
{
	/// <summary>
	/// The command line output formatter that formats I/O to an html page.
	/// </summary>
	public class HtmlCommandLineOutputFormatter : CommandLineOutputFormatter
	{
		#region Constants and fields

		/// <summary>
		/// ToString wraps the accumulated body in this page, with the style block placed in the
		/// head.
		/// </summary>
		private string pageTemplate = "<html><head>{0}</head><body>{1}</body></html>";
		private string resources = "<style> .topAlign { vertical-align: top } </style>";

		#endregion Constants and fields

		#region Constructors and destructors

		/// <summary>
		/// Initializes a new instance of the <see cref="HtmlCommandLineOutputFormatter"/> class.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public HtmlCommandLineOutputFormatter()
		{
		}

		#endregion Constructors and destructors

		#region Methods

		/// <summary>
		/// Appends the end of a line to this instance.
		/// </summary>
		/// <returns>A <see cref="ICommandLineOutputFormatter"/> object.</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override ICommandLineOutputFormatter AppendLine() 
		{
			// The HTML line break is written before the base newline, so markup breaks and text
			// lines stay in step.
			this.builder.Append("<br/>");
			return base.AppendLine();
		}

		/// <summary>
		/// Appends a string followed by the end of a line to this instance.
		/// </summary>
		/// <param name="value">The string to append. <paramref name="value"/> can be null.</param>
		/// <returns>A <see cref="ICommandLineOutputFormatter"/> object.</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override ICommandLineOutputFormatter AppendLine(string value) 
		{
			// The value is emitted as is, without HTML encoding, so callers must escape markup
			// themselves. Together with the base call this adds two text newlines for one line
			// break.
			this.builder.Append(value).Append("<br/>").AppendLine();
			return base.AppendLine();
		}

		/// <summary>
		/// Converts the value of this instance to a System.String.
		/// </summary>
		/// <returns>A string whose value is the same as this instance.</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string ToString() 
		{
			return string.Format(pageTemplate, resources, base.ToString());;
		}

		/// <summary>
		/// Formats a description of the specified options.
		/// </summary>
		/// <param name="options">A sequence of option binders.</param>
		/// <param name="samples">A message containing samples describing the specified options.</param>
		/// <returns>A description of the specified options formatted as html markup.</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string FormatOptionsDescription(IDictionary<string, string> options, string samples) 
		{
			var builder = new StringBuilder();
			builder.AppendLine("<table>");

			foreach (var option in options)
			{
				// Keys and values are inserted without encoding. Each CRLF in a value becomes a
				// line break, so multi-line descriptions keep their layout in a cell.
				builder.AppendFormat("<tr><td class='topAlign'>{0}</td><td>{1}</td></tr>",
					option.Key,
					Regex.Replace(option.Value, "\r\n", "<br/>\r\n"));
			}

			builder.Append("</table>");

			if (!string.IsNullOrEmpty(samples))
			{
				// "</br>" is passed literally; browsers generally treat it as a line break.
				builder
					.AppendLine("</br>")
					.AppendLine("</br>")
					.Append(samples);
			}

			return builder.ToString();
		}

		#endregion Methods
	}
}
