/*
 * Opens a stored address: mail links go straight to the shell, and any other address, with the
 * parameter's text appended, goes with its tracking parameters to a helper that opens a new
 * window.
 */
using System;
using System.Diagnostics;
using Devart.Shell.Common.Utils;
using Devart.Shell.Utils.Analytics;

namespace Devart.Shell.Common
{
	public class OpenUrlCommand : CommandBase
	{
		private string url;

		private UtmMarkerParameters utmParams;

		public OpenUrlCommand(string url, UtmMarkerParameters utmParams)
		{
			this.url = url;
			this.utmParams = utmParams;
		}

		public OpenUrlCommand(string url, string utmSourceType) : this(url, new UtmMarkerParameters(utmSourceType))
		{
		}

		/// <summary>
		/// The cast selects the first constructor, so no tracking parameters are kept.
		/// </summary>
		public OpenUrlCommand(string url) : this(url, (UtmMarkerParameters)null)
		{
		}

		public override void Execute(object parameter)
		{
			if (url.StartsWith("mailto:", StringComparison.OrdinalIgnoreCase))
			{
				using (Process process = new Process
				{
					StartInfo = 
					{
						FileName = url,
						UseShellExecute = true
					}
				})
				{
					process.Start();
				}
			}
			else
			{
				// A null parameter appends nothing, so "x/" with parameter 5 opens "x/5".
				MiscUtils.OpenLinkNewWindow(url + ((parameter != null) ? parameter.ToString() : null), utmParams);
			}
		}
	}
}
