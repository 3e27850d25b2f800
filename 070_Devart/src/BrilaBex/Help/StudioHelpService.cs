/*
 * Opens help by launching a single documentation URL for every keyword. DocRoot builds that URL
 * once. It comes from the product's documentation item or, when the "QuadeNiaite" configuration
 * setting is non-empty, from a web address made of that setting and the product key.
 * ShowHelpFromKeyword passes through to ShowHelpFromF1Keyword, which records the feature use and
 * starts the URL with Process.Start. Keyword maps passed in are stored locally, and web maps are
 * also forwarded to the base service.
 */
using Devart.Shell;
using Devart.Shell.Common;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;

namespace BrilaBex.Help
{
    internal sealed class StudioHelpService : Devart.Shell.HelpServiceBase
    {
        public const string HelpFile = "HelpFile";
        private Dictionary<string, int> keywordTable = new Dictionary<string, int>();
        private Dictionary<string, string> webKeywords = new Dictionary<string, string>();

        private const string ContentsGuid = "{314111b8-a502-11d2-bbca-00c04f8ec294}";

        private const string IndexGuid = "{314111c6-a502-11d2-bbca-00c04f8ec294}";

        private string docRoot;
        private string DocRoot
        {
            get
            {
                // Computed lazily; a null result is computed again on the next access, because
                // only a non-null value stops the lookup.
                if (docRoot == null)
                {
                    docRoot = ServiceManager.Shell.ProductInfo.GetString(ProductInfoString.DocumentationItem);

                    // Any failure while reading the setting is swallowed, which leaves the
                    // documentation item value in place.
                    try
                    {
                        string quadeNiaite = ServiceManager.Shell.GetConfigurationSetting("QuadeNiaite");
                        if (!string.IsNullOrEmpty(quadeNiaite))
                        {
                            docRoot = String.Format("http://{0}{1}/docs/", quadeNiaite, ServiceManager.Shell.ProductInfo.GetString(ProductInfoString.ProductKey));
                        }
                    }
                    catch
                    {
                    }
                }

                return docRoot;
            }
        }


        private void ShowContents()
        {
            this.ShowHelpFromF1Keyword(CommonHelpKeywords.HelpContents);
        }

        private int GetId(string keyword)
        {
            if (this.keywordTable.ContainsKey(keyword))
                return this.keywordTable[keyword];
            else
                return 117;
        }

        /// <summary>
        /// The keyword is ignored, so every keyword resolves to the same documentation root.
        /// </summary>
        public override string GetUrlFromKeyword(string keyword)
        {
            return DocRoot;
        }

        public override void AddWebKeywordMap(Dictionary<string, string> keywordTable)
        {
            if (keywordTable != null)
            {
                foreach (KeyValuePair<string, string> entry in keywordTable)
                {
                    // When a key is already present, the value stored here first is kept, but the
                    // whole table, duplicates included, still goes to the base.
                    if (!webKeywords.ContainsKey(entry.Key))
                        this.webKeywords.Add(entry.Key, entry.Value);
                }

                base.AddWebKeywordMap(keywordTable);
            }
        }

        public override void AddKeywordMap(Hashtable table)
        {
            if (table != null)
            {
                foreach (System.Collections.DictionaryEntry entry in table)
                {
                    // Dictionary.Add throws on a key already present, and the casts throw if a key
                    // is not a string or a value is not an int.
                    this.keywordTable.Add((string)entry.Key, (int)entry.Value);
                }
            }
        }

        public override void ShowHelpFromF1Keyword(string keyword)
        {
            ServiceManager.Analytics?.TrackFeature("ShowHelp");

            string url = GetUrlFromKeyword(keyword);
            // A null or empty root opens nothing.
            if (!string.IsNullOrEmpty(url))
            {
                Process.Start(url);
                return;
            }
        }

        public override void ShowHelpFromKeyword(string keyword)
        {
            ShowHelpFromF1Keyword(keyword);
        }
    }
}
