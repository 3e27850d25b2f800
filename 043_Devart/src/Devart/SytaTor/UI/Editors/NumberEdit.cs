/*
 * Text editor bound to the number-edit registration, with validation inherited from
 * TextEditWithSafeValidation.
 */
using DevExpress.XtraEditors.Registrator;

namespace Devart.SytaTor.UI.Editors
{
    public class NumberEdit : TextEditWithSafeValidation
    {
        protected override EditorClassInfo EditorClassInfo => CustomEditInfo.NumberEditInfo;
    }
}
