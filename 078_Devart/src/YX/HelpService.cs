using Microsoft.VisualStudio.VSHelp;
using Microsoft.VisualStudio.Shell.Interop;

using Microsoft.VisualStudio.Help.Interop;
using Devart.Shell;
using System.Collections;
using System.Windows.Forms;
using Devart.Shell.Vs;

namespace YX
{ /// <summary>
    /// Help service implementation
    /// </summary>
    internal sealed class HelpService 
        : Devart.Shell.IHelpService
    {
        IHelp help; //Rich Content Help Collection (RCHelpCollection)  
        private Devart.Shell.Vs.IVsServiceProvider serviceProvider; // VS services provider

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="serviceProvider">Service provider</param>
        public HelpService(Devart.Shell.Vs.IVsServiceProvider serviceProvider)
        {
            this.serviceProvider = serviceProvider;
            // Null when the help service is not available; every Show* method then shows a warning
            // instead.
            help = serviceProvider.GetService(typeof(SVsHelp)) as IHelp;
        }
        #region IHelpService Members
        /// <summary>
        /// Places the keyword mapping table to the service
        /// </summary>
        public void AddKeywordMap(Hashtable keywordMap)
        { }

        /// <summary>
        /// Shows the help from the context help keyword
        /// </summary>
        public void ShowHelpFromF1Keyword(string keyword)
        {
            // Any exception from the help system is swallowed, so a failed lookup never reaches
            // the caller.
            if (help != null)
                try { help.DisplayTopicFromF1Keyword(keyword); }
                catch { }
            else
              Devart.Shell.ServiceManager.Messages.ShowWarning((IWin32Window)null, Devart.Shell.ErrorsRes.DocumentationNotAvailable);
        }
        /// <summary>
        /// Shows the help from the help keyword
        /// </summary>
        public void ShowHelpFromKeyword(string keyword)
        {
            if (help != null)
                try { help.DisplayTopicFromKeyword(keyword); }
                catch { }
            else
                Devart.Shell.ServiceManager.Messages.ShowWarning((IWin32Window)null, Devart.Shell.ErrorsRes.DocumentationNotAvailable);
        }
        /// <summary>
        /// Shows the help from an URL
        /// </summary>
        public void ShowHelpFromUrl(string url)
        {
            if (help != null)
                try { help.DisplayTopicFromURL(url); }
                catch { }
            else
                Devart.Shell.ServiceManager.Messages.ShowWarning((IWin32Window)null, Devart.Shell.ErrorsRes.DocumentationNotAvailable);
        }
        /// <summary>
        /// Creates the empty help context object
        /// </summary>
        /// <returns>The new help context</returns>
        public Devart.Shell.IHelpContext CreateEmptyHelpContext()
        {
            IVsUserContext userContext;
            // The monitor is used without a null check; the IDE must provide
            // SVsMonitorUserContext.
            IVsMonitorUserContext monitor = serviceProvider.GetService(typeof(SVsMonitorUserContext)) as IVsMonitorUserContext;
            monitor.CreateEmptyContext(out userContext);
            // The new HelpContext owns the COM user context and releases it in Dispose.
            return new HelpContext(userContext);
        }
        #endregion

        #region IService Members
        /// <summary>
        /// Called when the package is disposed
        /// </summary>
        public void Unload()
        {
            // After Unload every Show* call shows the "documentation not available" warning.
            help = null;
        }
        #endregion
    }
}
