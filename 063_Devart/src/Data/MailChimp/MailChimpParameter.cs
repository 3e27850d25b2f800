using System.Data;
using Devart.Common;

namespace Devart.Data.MailChimp
{
  /// <summary>
  /// Represents a parameter to a <see cref="MailChimpCommand"/> and optionally, its mapping to DataSet columns.
  /// </summary>
  internal sealed class MailChimpParameter : DbParameterBase
  {
    /// <summary>
    /// Instantiates a new instance of the <see cref="MailChimpParameter">MailChimpParameter</see> class.
    /// </summary>
    public MailChimpParameter() : base() {
    }
  }
}
