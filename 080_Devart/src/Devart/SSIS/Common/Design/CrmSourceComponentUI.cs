/*
 * Connects the SSIS designer to the CrmSource editor form. Initialize stores the component
 * metadata and service provider, and Edit later hands them, with the variables and connections, to
 * a new form shown modally. Initialize must therefore run before Edit.
 */
using System.Windows.Forms;
using Devart.SSIS.Common.Design.UI;
using Microsoft.SqlServer.Dts.Pipeline.Design;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Microsoft.SqlServer.Dts.Runtime;

namespace Devart.SSIS.Common.Design
{
    #region Using directives

    using System;

    #endregion

    internal class CrmSourceComponentUI : IDtsComponentUI
    {
        private IDTSComponentMetaData100 componentMetadata;
        private IServiceProvider sp;

        public void Initialize(IDTSComponentMetaData100 dtsComponentMetadata, IServiceProvider serviceProvider)
        {
            sp = serviceProvider;
            componentMetadata = dtsComponentMetadata;
        }

        public void Help(IWin32Window parentWindow)
        {
        }

        public void New(IWin32Window parentWindow)
        {
        }

        public void Delete(IWin32Window parentWindow)
        {
        }

        /// <summary>
        /// Returns true only for DialogResult.OK and false for any other result. The using block
        /// disposes the form on both paths.
        /// </summary>
        public bool Edit(IWin32Window parentWindow, Variables vars, Connections cons)
        {
            using (var form = new CrmSource(sp, componentMetadata, vars, cons, true))
            {
                if (form.ShowDialog(parentWindow) == DialogResult.OK)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
