/*
 * Serves help requests by opening one help page in a new window, whatever the keyword or F1 text.
 * The page address comes from the shell's product info. Keyword maps are accepted and ignored, URL
 * lookups throw NotSupportedException, and no help context is ever created.
 */
using System;
using Devart.Shell;
using System.Collections;
using System.Collections.Generic;
using Devart.Shell.Utils;

using global::System.Runtime.CompilerServices;
using global::System.Runtime.InteropServices;

namespace HelpService
{
	internal sealed class HelpProvider : IHelpService
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AddKeywordMap(Hashtable keywords)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AddWebKeywordMap(Dictionary<string, string> keywords)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public IHelpContext CreateEmptyHelpContext()
		{
			// Callers receive null, not an empty context object.
			return null;
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
		private void OpenHelpPage()
        {
			// The address is read again on each call, and the search text plays no part in it.
			IProductInfo pi = ServiceManager.Shell.ProductInfo;
			MiscUtils.OpenLinkNewWindow(pi.GetString(ProductInfoString.HelpUrl));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ShowHelpFromF1Keyword(string text)
		{
			this.OpenHelpPage();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ShowHelpFromKeyword(string text)
		{
			this.OpenHelpPage();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ShowHelpFromUrl(string text)
		{
			throw new NotSupportedException();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetUrlFromKeyword(string text)
		{
			throw new NotSupportedException();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Unload()
		{
		}
	}
}
