/*
 * Absolute URI that also carries two flags fixed at construction: whether it is secure and whether
 * it is root relative. The base constructor throws UriFormatException for a string it cannot parse
 * as an absolute URI.
 */
using System;
using Devart.Common;

namespace Devart.Data.Rest
{
  internal class RestUri : System.Uri
  {
    private bool isSecure;
    private bool isRootRelative;

    public RestUri(string uriString, bool isRootRelative, bool isSecure) : base(uriString)
    {
      SetIsRootRelative(isRootRelative);
      SetIsSecure(isSecure);
    }

    public bool GetIsSecure()
    {
      return isSecure;
    }

    private void SetIsSecure(bool value)
    {
      isSecure = value;
    }

    public bool GetIsRootRelative()
    {
      return isRootRelative;
    }

    private void SetIsRootRelative(bool value)
    {
      isRootRelative = value;
    }
  }
}
