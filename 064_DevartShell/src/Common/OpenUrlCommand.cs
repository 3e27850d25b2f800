/*
 * A command that opens a stored URL when executed. mailto: links are handed to the shell; any
 * other link has the command parameter appended and is opened through MiscUtils, with product info
 * and Tag added when a Tag was given.
 */
using System.Diagnostics;
using System.Runtime.CompilerServices;
using Devart.Shell.Common.Utils;

namespace Devart.Shell.Common
{
	public class OpenUrlCommand : CommandBase
	{
		private string url;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public OpenUrlCommand(string url, string tag)
		{
			this.url = url;
			this.Tag = tag;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public OpenUrlCommand(string url) : this(url, null)
		{
		}

		public string Tag
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get;
			[MethodImpl(MethodImplOptions.NoInlining)]
			private set;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Execute(object parameter)
		{
			string text = this.url.ToString();
			if (!string.IsNullOrEmpty(text))
			{
				if (text.StartsWith("mailto:", System.StringComparison.OrdinalIgnoreCase))
				{
					// UseShellExecute lets the OS pick the handler for the mailto: link. The
					// Process object is disposed right after Start.
					using (Process process = new Process
					{
						StartInfo = 
						{
							FileName = text,
							UseShellExecute = true
						}
					})
					{
						process.Start();
					}
					return;
				}
				// Tag is set only by the constructor, so whether the link carries product info is
				// fixed when the command is created.
				if (this.Tag == null)
				{
					MiscUtils.OpenLinkNewWindow(text + parameter);
					return;
				}
				MiscUtils.OpenLinkNewWindow(ServiceManager.Shell.ProductInfo, text + parameter, this.Tag);
			}
		}
	}
}
