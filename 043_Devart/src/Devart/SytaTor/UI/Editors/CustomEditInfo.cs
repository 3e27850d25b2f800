/*
 * Registration descriptors that tie each custom editor to its repository item, view-info type and
 * painter. NumberEdit reuses the text-edit drawing. CheckableSpinEdit draws like a check edit but
 * uses text-edit accessibility.
 */
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Registrator;
using DevExpress.XtraEditors.ViewInfo;
using DevExpress.XtraEditors.Drawing;
using DevExpress.Accessibility;

namespace Devart.SytaTor.UI.Editors
{
    public static class CustomEditInfo
    {
        // without combobox
        public static readonly EditorClassInfo NumberEditInfo = new EditorClassInfo("NumberEdit",
            typeof(NumberEdit), typeof(RepositoryItemNumberEdit), typeof(TextEditViewInfo), new TextEditPainter(),
            false, null);

        /// <summary>
        /// Shares the check edit's view info and painter, with TextEditAccessible supplying
        /// accessibility.
        /// </summary>
        public static readonly EditorClassInfo CheckableSpinEditInfo = new EditorClassInfo("CheckableSpinEdit",
            typeof(CheckableSpinEdit), typeof(RepositoryItemCheckableSpinEdit), typeof(CheckEditViewInfo),
            new CheckEditPainter(), true, null, typeof(TextEditAccessible));
    }
}
