/*
 * A Uri that carries two certificate-ignore flags. RestClient's validation callback reads them
 * back from a request's RequestUri to decide whether a certificate error is tolerated.
 */
using System;

namespace Devart.Data.Rest
{
	class CustomUri : Uri
	{
		public CustomUri(string uriString, bool ignoreCertificateNameMismatch, bool ignoreUntrustedRoot) 
			: base(uriString)
		{
			this.IgnoreCertificateNameMismatch = ignoreCertificateNameMismatch;
			this.IgnoreUntrustedRoot = ignoreUntrustedRoot;
		}
		public bool IgnoreUntrustedRoot { get; private set; }

		public bool IgnoreCertificateNameMismatch { get; private set; }
	}
}
