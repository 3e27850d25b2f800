/*
 * Routes the shell's help requests to the IDE help service obtained once in the constructor. When
 * that service is unavailable, each Show... call shows a documentation-not-available warning
 * instead, and exceptions thrown by the help system itself are swallowed. CreateEmptyHelpContext
 * uses a separate IDE service and wraps the result in a VsHelpContext.
 */
using System.Collections;
using Microsoft.VisualStudio.Help.Interop;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.VSHelp;

namespace Devart.Shell.Vs
{
    using Devart.Shell;

    sealed class VsHelp: IHelpService
    {
        IHelp _hostHelp;
        IVsServiceProvider _serviceProvider;

        #region Constructor
        public VsHelp(IVsServiceProvider sp)
        {
            _serviceProvider = sp;
            // The cast yields null when the service is missing or is not an IHelp, which switches
            // every Show... method to the warning path.
            _hostHelp = sp.GetService(typeof(SVsHelp)) as IHelp;
        }
		#endregion Constructor

        #region IHelpService Implementation

        #region Methods

        /// <summary>
        /// Keyword maps are accepted and ignored.
        /// </summary>
        public void AddKeywordMap(Hashtable keywordMap)
        {
        }

        public void ShowHelpFromF1Keyword(string keyword)
        {
            if (_hostHelp != null)
            {
                try
                {
                    _hostHelp.DisplayTopicFromF1Keyword(keyword);
                }
                catch
                {
                    // Exceptions raised by the help system are ignored.
                }
            }
            else
            {
                Devart.Shell.ServiceManager.Messages.ShowWarning(null, Devart.Shell.ErrorsRes.DocumentationNotAvailable);
            }
        }

        public void ShowHelpFromKeyword(string keyword)
        {
            if (_hostHelp != null)
            {
                try
                {
                    _hostHelp.DisplayTopicFromKeyword(keyword);
                }
                catch
                {
                    // Exceptions raised by the help system are ignored.
                }
            }
            else
            {
                Devart.Shell.ServiceManager.Messages.ShowWarning(null, Devart.Shell.ErrorsRes.DocumentationNotAvailable);
            }
        }

        public void ShowHelpFromUrl(string helpUrl)
        {
            if (_hostHelp != null)
            {
                try
                {
                    _hostHelp.DisplayTopicFromURL(helpUrl);
                }
                catch
                {
                    // Exceptions raised by the help system are ignored.
                }
            }
            else
            {
                Devart.Shell.ServiceManager.Messages.ShowWarning(null, Devart.Shell.ErrorsRes.DocumentationNotAvailable);
            }
        }

        /// <summary>
        /// Asks the IDE's user-context monitor for a new empty context and wraps it; the monitor is
        /// fetched on each call rather than cached.
        /// </summary>
        public IHelpContext CreateEmptyHelpContext()
        {
            IVsMonitorUserContext monitor = _serviceProvider.GetService(typeof(SVsMonitorUserContext))
                as IVsMonitorUserContext;

            IVsUserContext user_ctx;
            monitor.CreateEmptyContext(out user_ctx);
            return new VsHelpContext(user_ctx);
        }

        public void Unload()
        {
            // After Unload every Show... call takes the warning path.
            _hostHelp = null; //releasing COM object
        }
        #endregion

        #endregion
    }
}
