using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Windows.Forms;
using Devart.Shell;
#pragma warning disable 1591

namespace BrilaBex.Help
{
	/// <summary>
	/// Summary description for HelpService.
	/// </summary>
	internal sealed class StudioHelpService : Devart.Shell.HelpServiceBase
	{
		#region Local variables

		/// <summary>
		/// Resolved once on first read and cached; later changes to the product info or config are
		/// not picked up.
		/// </summary>
		private string webDocs = null;
		private string WebDocs
		{
			get
			{
				if (webDocs == null)
				{
					webDocs = ServiceManager.Shell.ProductInfo.GetString(ProductInfoString.DocUri);
					// Any failure reading the exe config is swallowed, leaving the product DocUri
					// value in place.
					try
					{
						System.Configuration.Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
						if (config != null)
						{
							KeyValueConfigurationElement siteSetting = config.AppSettings.Settings["QuadeNiaite"];
							if (siteSetting != null)
							{
								webDocs = String.Format(@"http://{0}{1}/docs/", siteSetting.Value, ServiceManager.Shell.ProductInfo.GetString(ProductInfoString.SitePath));
							}
						}
					}
					catch
					{
					}
				}
				return webDocs;
			}
		}

		private void HelpContents()
		{
			this.ShowHelpFromF1Keyword(Shell.Common.CommonHelpKeywords.HelpContents);
		}

		private int GetImageId(string str)
		{
			// Keywords with no registered image fall back to the product icon.
			if (images.ContainsKey(str))
			{
				return (int)images[str];
			}
			return (int)ProductIconId.Product;
		}

		private Dictionary<string, int> images = new Dictionary<string, int>();
		private Dictionary<string, string> keywords = new Dictionary<string, string>();
		#endregion

		#region Public overrides

		/// <summary>
		/// Returns URL which linked to the documentation page, which describes the keyword.
		/// </summary>
		/// <param name="keyword">Keyword.</param>
		/// <returns>URL which linked to the documentation page.</returns>
		public override string GetUrlFromKeyword(string keyword)
		{
			string value;
			// A keyword mapped to an empty topic yields the docs root; an unknown, null or empty
			// keyword yields null.
			if (!string.IsNullOrEmpty(keyword) && this.keywords.TryGetValue(keyword, out value))
			{
				if (!string.IsNullOrEmpty(value))
					return string.Format("{0}?{1}.htm", WebDocs, value);
				else 
					return WebDocs;
			}
			return null;
		}

		/// <summary>
		/// Add dictionary "keyword=url name to show help topic".
		/// </summary>
		/// <param name="keywordTable">Dictionary "keyword=url name".</param>
		public override void AddWebKeywordMap(Dictionary<string, string> keywordTable)
		{
			if (keywordTable != null)
			{
				foreach (var keywordmapItem in keywordTable)
				{
					// The first mapping added for a keyword wins; later duplicates are ignored
					// here but are still passed to the base.
					if (!this.keywords.ContainsKey(keywordmapItem.Key))
					{
						this.keywords.Add(keywordmapItem.Key, keywordmapItem.Value);
					}

				}
				base.AddWebKeywordMap(keywordTable);
			}

		}

		/// <summary>
		/// Add new references between an image and a keyword.
		/// </summary>
		/// <param name="table">System.Collections.Hashtable, keywor id - image id.</param>
		public override void AddKeywordMap(Hashtable table)
		{
			if (table != null)
			{
				foreach (DictionaryEntry item in table)
				{
					// Unlike the web keyword map, a duplicate key throws here, and every key must
					// be a string and every value an int.
					this.images.Add((string)item.Key, (int)item.Value);
				}
			}
		}

		/// <summary>
		/// Shows a topic associated with specified keyword.
		/// </summary>
		/// <param name="keyword">Keyword.</param>
		public override void ShowHelpFromF1Keyword(string keyword)
		{
			string url = this.GetUrlFromKeyword(keyword);
			if (!string.IsNullOrEmpty(url))
			{
				// The URL is handed to the shell, so it opens in the user's default browser;
				// nothing happens when no URL resolves.
				System.Diagnostics.Process.Start(url);
				return;
			}
		}

		/// <summary>
		/// Shows a topic by associated keyword.
		/// </summary>
		/// <param name="keyword">Keyword.</param>
		public override void ShowHelpFromKeyword(string keyword)
		{
			this.ShowHelpFromF1Keyword(keyword);
		}
		#endregion

		public const string HelpFile = @"HelpFile";
	}
}
#pragma warning restore 1591
