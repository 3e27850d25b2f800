/*
 * Implements IOutputService with members that all do nothing, so output calls succeed without
 * showing anything: text, error, grouping, clear, scroll, load and unload calls are discarded.
 * ActivePane always reads as an empty string and ignores assignment.
 */
using Devart.Shell;
using System.Windows.Forms;
using DevExpress.XtraBars.Docking2010.Views.Tabbed;

namespace Devart.Shell.Studio
{
    internal sealed class OutputServiceCommandLineStub : IOutputService
    {
        public string ActivePane
        {
            get
            {
                return string.Empty;
            }
            set
            {
                
            }
        }

        /// <summary>
        /// Window is always null here, so a caller that uses the output window through this service
        /// has to handle null.
        /// </summary>
        public IWindow Window
        {
            get { return null; }
        }

        public void Clear(string paneName)
        {
            
        }

        public void EndGroup(string paneName, string endText, bool activatePane)
        {
            
        }

        public void Load()
        {
            
        }

        public void OutputErrorString(string paneName, string text, IError error)
        {
            
        }

        public void OutputString(string paneName, string text, bool activatePane)
        {
            
        }

        public void SetScroll(string paneName, bool enabled)
        {
            
        }

        public void StartGroup(string paneName, string startText, bool activatePane)
        {
            
        }

        public void Unload()
        {
            
        }
    }
}
