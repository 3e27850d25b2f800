/*
 * XML text document: new documents start with an XML declaration and an unmodified state, and the
 * XML filter goes first in the save format list and is selected.
 */
using System;
using System.Drawing.Design;
using System.ComponentModel.Design.Serialization;
using System.Windows.Forms;
using Devart.Shell;
using Devart.Shell.Utils;
using Devart.Shell.Studio;
using Devart.Shell.Controls;
using Devart.XControls;
using Devart.XEditors;
using Devart.XUtils;

namespace Devart.Shell
{
    public class XmlTextDocument : TextDocument
    {
        public XmlTextDocument(string moniker, IHierarchy hierarchy, INode item, bool isNew)
            :base(moniker, null, hierarchy, item)
        {
            if (isNew) {
                ((ITextEditor)Views["Text"].Control).Text = "<?xml version=\"1.0\" encoding=\"utf-8\"?>" + Environment.NewLine;
                // Clears the modified flag so the inserted declaration alone does not make a fresh
                // document count as unsaved.
                SetModified(false);
                IsNew = true;
            }
        }
        protected override TextEditorType EditorType {
            get {
                // Any IDE type except Flash forces the Source editor, and Flash keeps the base
                // choice.
                if (ServiceManager.Shell.IdeType != IdeType.Flash)
                    return TextEditorType.Source;
                return base.EditorType;
            }
        }
        public override int ImageId {
            get {
                return 45;
            }
        }
        public override void GetFormatList(System.Collections.IList formatList, ref int currentFormatIndex) {
            base.GetFormatList(formatList, ref currentFormatIndex);
            formatList.Insert(0, GlossaryRes.XmlFileFilter);
            // Index 0 now points at the XML filter inserted above, whatever index the base chose.
            currentFormatIndex = 0;
        }
    }
}
