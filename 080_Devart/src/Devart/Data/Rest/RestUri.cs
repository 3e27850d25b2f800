/*
 * A Uri that carries two per-request certificate choices. They are fixed at construction and read
 * by RestClientBase's certificate callback, which reaches them through the request's RequestUri.
 * Parsing, and rejection of a malformed string, come from the Uri constructor.
 */
using System;

namespace Devart.Data.Rest
{
  internal class RestUri : Uri
  {
    private bool allowUntrustedRoot;
    private bool validateHostName;

    public RestUri(string uriString, bool validateHostName, bool allowUntrustedRoot)
      : base(uriString)
    {
      ValidateHostName = validateHostName;
      AllowUntrustedRoot = allowUntrustedRoot;
    }

    public bool AllowUntrustedRoot
    {
      get { return allowUntrustedRoot; }
      private set { allowUntrustedRoot = value; }
    }

    public bool ValidateHostName
    {
      get { return validateHostName; }
      private set { validateHostName = value; }
    }
  }
}
