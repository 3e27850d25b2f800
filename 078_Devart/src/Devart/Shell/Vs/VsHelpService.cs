/*
 * Sends help requests to the host's help service, which the constructor fetches once, and shows a
 * documentation-unavailable warning when that service is missing. Errors thrown while a topic is
 * displayed are swallowed. Empty help contexts come from the shell's user-context monitor and are
 * wrapped in VsHelpContext. Unload clears the help reference, so later Show calls fall back to the
 * warning.
 */
using Devart.Shell.UI;
using System.Collections;
using Microsoft.VisualStudio.Shell.Interop;

namespace Devart.Shell.Vs
{
	internal sealed class VsHelpService : IHelpService, IService
	{
		private Microsoft.VisualStudio.VSHelp.Help help;

		private IVsServiceProvider serviceProvider;

		public VsHelpService(IVsServiceProvider serviceProvider)
		{
			this.serviceProvider = serviceProvider;
			// The "as" cast gives null when the service is absent or of another type, and each
			// Show method tests for that null.
			this.help =
				serviceProvider.GetService(typeof(Microsoft.VisualStudio.VSHelp.SVsHelp)) as Microsoft.VisualStudio.VSHelp.Help;
		}

		#region IHelpService Members

		public void AddKeywordMap(Hashtable keywordTable)
		{
		}

		// The host's help takes the keywords themselves; like AddKeywordMap, no map is kept.
		public void AddWebKeywordMap(System.Collections.Generic.Dictionary<string, string> keywordTable)
		{
		}

		public void ShowHelpFromF1Keyword(string keyword)
		{
			if (help != null)
			{
				// Any exception from the help system is dropped, so a missing topic never reaches
				// the caller.
				try
				{
					help.DisplayTopicFromF1Keyword(keyword);
				}
				catch
				{
				}
			}
			else
			{
				ServiceManager.Messages.ShowWarning(null, ErrorsRes.DocumentationNotAvailable);
			}
		}

		public void ShowHelpFromKeyword(string keyword)
		{
			if (help != null)
			{
				try
				{
					help.DisplayTopicFromKeyword(keyword);
				}
				catch
				{
				}
			}
			else
			{
				ServiceManager.Messages.ShowWarning(null, ErrorsRes.DocumentationNotAvailable);
			}
		}

		public void ShowHelpFromUrl(string url)
		{
			if (help != null)
			{
				try
				{
					help.DisplayTopicFromURL(url);
				}
				catch
				{
				}
			}
			else
			{
				ServiceManager.Messages.ShowWarning(null, ErrorsRes.DocumentationNotAvailable);
			}
		}

		public IHelpContext CreateEmptyHelpContext()
		{
			IVsMonitorUserContext monitor = serviceProvider.GetService(typeof(SVsMonitorUserContext)) as IVsMonitorUserContext;
			IVsUserContext userContext;

			// The new context is created empty; callers fill it through the returned
			// VsHelpContext.
			monitor.CreateEmptyContext(out userContext);

			return new VsHelpContext(userContext);
		}

		#endregion

		#region IService Members

		public void Unload()
		{
			// After this, every Show call takes the warning branch.
			help = null;
		}

		#endregion
	}
}
