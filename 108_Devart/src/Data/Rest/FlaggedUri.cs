/*
 * A Uri that also carries two booleans, set once at construction through private setters and read
 * back through two getters.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Devart.Data.Rest
{
	internal class FlaggedUri : System.Uri
	{
		private bool isIgnoreInvalidCertificate;
		private bool isProductionServer;

		/// <summary>
		/// Initialize a new instance of the <see cref="FlaggedUri"/> class with a specified URI.
		/// </summary>
		public FlaggedUri(string uriString, bool isProductionServer, bool isIgnoreInvalidCertificate)
			: base(uriString)
		{
			SetProductionServer(isProductionServer);
			SetIgnoreInvalidCertificate(isIgnoreInvalidCertificate);
		}

		/// <summary>
		/// Returns the invalid-certificate flag, which is the third constructor argument, not the
		/// second.
		/// </summary>
		public bool GetFirstFlag() => isIgnoreInvalidCertificate;

		private void SetIgnoreInvalidCertificate(bool value) => isIgnoreInvalidCertificate = value;

		/// <summary>
		/// Returns the production-server flag, which is the second constructor argument.
		/// </summary>
		public bool GetSecondFlag() => isProductionServer;

		private void SetProductionServer(bool value) => isProductionServer = value;
	}
}
