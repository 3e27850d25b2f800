using System;
using System.Collections.Generic;
using System.Linq;
using Devart.Shell.Common.OptionGroup;

namespace Devart.SytaTor.ZalbeLia.Integration {
  using Devart.Shell;

  using Microsoft.Win32;

  using System.Collections.Generic;

  using System.Xml;

  /// <summary>
  /// Restore documents options.
  /// </summary>
  [OptionGroup(Name = "RestoreDocuments")]
  public class AddInRestoreDocumentsOptionGroup : Devart.Shell.RestoreDocumentsOptionGroup {
    /// <summary>
    /// Initializes a new instance of the <see cref="AddInRestoreDocumentsOptionGroup" /> class.
    /// </summary>
    public AddInRestoreDocumentsOptionGroup() {
    }
  }

  /// <summary>
  /// Document history options provider.
  /// </summary>
  [UserSettingsOptionAttribute("RestoreDocuments", Category = "Documents", Name = "DocumentHistoryCaption"
       , Description = "UserSettings_DocumentHistoryDescription", Order = 30
       , Resource = typeof(Devart.SytaTor.SqlServer.ZalbeLiaAddinSR))]
  [UserSettingsProvider(Feature = "DocumentHistory")]
  [DocumentsUserSettingsCategory]
  [OptionsUserSettingsCategory]
  [EnvironmentUserSettingsCategory]
  public class AddInRestoreDocumentsOptionProvider : Devart.Shell.Common.UserSettingsProvider {
    /// <summary>
    /// Initializes a new instance of the <see cref="AddInRestoreDocumentsOptionProvider" /> class.
    /// </summary>
    public AddInRestoreDocumentsOptionProvider() {
    }
  }

  /// <summary>
  /// Query Result Grid options.
  /// </summary>
  [OptionGroup(Name = "QueryResultGridOptions", Feature = "QueryResultGridOptionsPage")]
  public class QueryResultGridOptionGroup : Devart.Shell.Common.OptionGroup.OptionGroup {

    /// <summary>
    /// Gets or sets a value indicating whether to always show summary panel
    /// </summary>
    /// <value>
    /// <c>true</c> if [always show summary panel]; otherwise, <c>false</c>.
    /// </value>
    [Persistent]
    [System.ComponentModel.DefaultValue(true)]
    public bool AlwaysShowSummaryPanel { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether to never show summary panel
    /// </summary>
    /// <value>
    /// <c>true</c> if [never show summary panel]; otherwise, <c>false</c>.
    /// </value>
    [System.ComponentModel.DefaultValue(false)]
    [Persistent]
    public bool NeverShowSummaryPanel { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether to show summary panel when multiple cell selected
    /// </summary>
    /// <value>
    /// <c>true</c> if [show summary panel when multiple cell selected]; otherwise, <c>false</c>.
    /// </value>
    [System.ComponentModel.DefaultValue(false)]
    [Persistent]
    public bool ShowSummaryPanelWhenMultipleCellSelected { get; set; }

    /// <summary>
    /// Gets or sets the characters after delimiter.
    /// </summary>
    /// <value>
    /// The characters after delimiter.
    /// </value>
    [Persistent]
    [System.ComponentModel.DefaultValue(2)]
    public int CharactersAfterDelimiter { get; set; }
  }

  /// <summary>
  /// TabsColor options.
  /// </summary>
  [OptionGroup(Name = "TabsColorOptions")]
  public class TabsColorOptionGroup : Devart.Shell.Common.OptionGroup.OptionGroup {
    [Persistent]
    public List<TabsColorMatch> TabsColorMatches;

    private const string S_Matches = "Matches";
    private const string S_ServerMatch = "ServerMatch";
    private const string S_DatabaseMatch = "DatabaseMatch";
    private const string S_CategoryMatch = "CategoryMatch";
    private const string S_Match = "Match";

    /// <summary>
    /// Initializes a new instance of the <see cref="TabsColorOptionGroup" /> class.
    /// </summary>
    public TabsColorOptionGroup() {
      TabsColorMatches = new List<TabsColorMatch>();
    }

    /// <summary>
    /// Adds the matches.
    /// </summary>
    /// <param name="serverMatch">The server match.</param>
    /// <param name="databaseMatch">The database match.</param>
    /// <param name="categoryMatch">The category match.</param>
    public void AddMatches(string serverMatch, string databaseMatch, Guid categoryMatch) {
      TabsColorMatches.Add(new TabsColorMatch(serverMatch, databaseMatch, categoryMatch));
    }

    /// <summary>
    /// Sets default values.
    /// </summary>
    public override void SetDefaults() {
      base.SetDefaults();
      this.TabsColorMatches.Clear();
    }

    /// <summary>
    /// Saves the option group.
    /// </summary>
    /// <param name="key">The registry key.</param>
    public override void Save(RegistryKey key) {
      RegistryKey matchesKey = key.OpenSubKey(S_Matches);
      if (matchesKey != null) {
        matchesKey.Close();
        key.DeleteSubKeyTree(S_Matches);
      }
      using (RegistryKey skey = key.CreateSubKey(S_Matches)) {
        int i = 0;
        foreach (TabsColorMatch match in TabsColorMatches) {
          using (RegistryKey mkey = skey.CreateSubKey(S_Match + " " + i++)) {
            mkey.SetValue(S_ServerMatch, match.ServerMatch);
            mkey.SetValue(S_DatabaseMatch, match.DatabaseMatch);
            mkey.SetValue(S_CategoryMatch, match.CategoryID);
          }
        }
      }
    }

    /// <summary>
    /// Loads the option group.
    /// </summary>
    /// <param name="key">The registry key.</param>
    public override void Load(RegistryKey key) {
      TabsColorMatches.Clear();
      using (RegistryKey skey = key.OpenSubKey(S_Matches, false)) {
        if (skey == null) {
          return;
        }
        foreach (string s in skey.GetSubKeyNames()) {
          using (RegistryKey mkey = skey.OpenSubKey(s, false)) {
            string server = (string)mkey.GetValue(S_ServerMatch);
            string db = (string)mkey.GetValue(S_DatabaseMatch);
            Guid id = Guid.Parse((string)mkey.GetValue(S_CategoryMatch));
            TabsColorMatches.Add(new TabsColorMatch(server, db, id));
          }
        }
      }
    }

    /// <summary>
    /// Loads the option group.
    /// </summary>
    /// <param name="xmlIn">The XML stream.</param>
    public override void Load(XmlReader xmlIn) {
      while (xmlIn.NodeType == XmlNodeType.Element && xmlIn.Name == S_Match) {
        string server = xmlIn.GetAttribute(S_ServerMatch);
        string db = xmlIn.GetAttribute(S_DatabaseMatch);
        Guid id = Guid.Parse(xmlIn.GetAttribute(S_CategoryMatch));
        if (!TabsColorMatches.Any((x) => x.ServerMatch == server && x.DatabaseMatch == db)) {
          TabsColorMatches.Add(new TabsColorMatch(server, db, id));
        } else {
          int i = TabsColorMatches.FindIndex((TabsColorMatch x) => x.ServerMatch == server && x.DatabaseMatch == db);
          if (i >= 0) {
            TabsColorMatches[i] = new TabsColorMatch(server, db, id);
          }
        }
        xmlIn.Read();
      }
    }

    /// <summary>
    /// Saves the option group.
    /// </summary>
    /// <param name="xmlOut">The XML stream.</param>
    public override void Save(XmlWriter xmlOut) {
      foreach (TabsColorMatch match in TabsColorMatches) {
        xmlOut.WriteStartElement(S_Match);
        xmlOut.WriteAttributeString(S_ServerMatch, match.ServerMatch);
        xmlOut.WriteAttributeString(S_DatabaseMatch, match.DatabaseMatch);
        xmlOut.WriteAttributeString(S_CategoryMatch, match.CategoryID.ToString());
        xmlOut.WriteEndElement();
      }
    }

    /// <summary>
    /// Creates a complete copy of this intance.
    /// </summary>
    /// <returns> A deep copy (clone) of the current instance</returns>
    public override object Clone() {
      TabsColorOptionGroup group = (TabsColorOptionGroup)base.Clone();
      group.TabsColorMatches = TabsColorMatches.Select(f => (TabsColorMatch)f.Clone()).ToList<TabsColorMatch>(); ;
      return group;
    }

    public class TabsColorMatch {
      private string matchServer;
      private string matchDatabase;
      private Guid matchCategory;
      public TabsColorMatch(string serverMatch, string databaseMatch, Guid id) {
        ServerMatch = serverMatch;
        DatabaseMatch = databaseMatch;
        CategoryID = id;
      }
      public string ServerMatch { get { return matchServer; } set { matchServer = value; } }
      public string DatabaseMatch { get { return matchDatabase; } set { matchDatabase = value; } }
      public Guid CategoryID { get { return matchCategory; } set { matchCategory = value; } }

      public object Clone() {
        return new TabsColorMatch(this.ServerMatch, this.DatabaseMatch, this.CategoryID);
      }
    }
  }
}
