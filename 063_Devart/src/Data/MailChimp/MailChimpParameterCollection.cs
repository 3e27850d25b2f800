/*
 * Typed parameter collection that MailChimpCommand creates on first use, passing itself as the
 * owning command to the generic base.
 */
using System.Data.Common;

using Devart.Common;

namespace Devart.Data.MailChimp
{
  [System.ComponentModel.ListBindable(false)]
  internal sealed class MailChimpParameterCollection : ParameterCollection3<MailChimpParameter>
  {
    #region Constructors

    internal MailChimpParameterCollection(MailChimpCommand parent)
      : base(parent)
    {
    }

    #endregion
  }
}
