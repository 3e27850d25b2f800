using System.Windows.Forms;

namespace Devart.SSIS.Common.Design
{
  /// <summary>
  /// The editor dialog of an SSIS component, as ComponentBase.CreateEditor hands it to the designer.
  /// The kept files call nothing on it beyond the form itself.
  /// </summary>
  internal class SelectStatementDialog : Form
  {
  }
}
