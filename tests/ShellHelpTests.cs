using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Linq;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Studio;
using Xunit;

namespace Tests
{
  // The studio's help (README "Start"): the installer's registry data names the shell's module for IHelpService, the
  // shell creates 070's StudioHelpService, the parts' keyword tables go to it through CommonHelpKeywords, and F1 on a
  // keyword opens the URL that GetUrlFromKeyword gives (the documentation site named by the "QuadeNiaite" setting).
  public class ShellHelpTests
  {
    // The shell with its own configuration file (ShellBase.RootConfigurationFile), which names the documentation site.
    class SiteShell : StudioShell
    {
      public static string ConfigurationFile;
      SiteShell() : base(null) { }
      protected override string RootConfigurationFile => ConfigurationFile;
    }

    [Fact]
    public void TheStartedStudioGivesTheHelpServiceWhichTakesAPartsKeywordTableAndLeadsItsKeywordToTheDocumentation()
    {
      string bin = Path.GetDirectoryName(typeof(ShellHelpTests).Assembly.Location);
      string root = Path.Combine(bin, "registry", "LocalMachine", "software", "devart", "sytator studio");
      Func<string, string, string, string> value = (folder, key, name) => XElement.Load(Path.Combine(root, folder, key.ToLowerInvariant(), "values.xml"))
        .Elements("value").Single(v => (string)v.Attribute("name") == name).Value;
      Assert.Equal(typeof(StudioShell).FullName, value("modules", value("services", typeof(IHelpService).GUID.ToString("B"), "Module"), "Class"));

      SiteShell.ConfigurationFile = Path.GetTempFileName();
      File.WriteAllText(SiteShell.ConfigurationFile, "<configuration><appSettings><add key=\"QuadeNiaite\" value=\"localhost\" /></appSettings></configuration>");
      var shell = (SiteShell)FormatterServices.GetUninitializedObject(typeof(SiteShell));
      typeof(ShellBase).GetField("initParameters_", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
        .SetValue(shell, new StudioInitParameters((IProductInfo)Activator.CreateInstance(typeof(StudioShell).Assembly.GetType("ProductInfo", true), true)));
      Guid[] replaced = { typeof(IShell).GUID, typeof(IHelpService).GUID };
      ServiceInfo[] previous = ServiceRegistrations.Save(replaced);
      try
      {
        var help = (HelpServiceBase)shell.GetService(typeof(IHelpService).GUID);
        Assert.Equal("BrilaBex.Help.StudioHelpService", help.GetType().FullName);
        ServiceManager.AddService(typeof(IShell).GUID, shell);
        ServiceManager.AddService(typeof(IHelpService).GUID, help);

        // A part's tables (as 026's HelpKeywordInstaller and 019's registries add them) reach the service's maps:
        // the keyword map takes each keyword once.
        CommonHelpKeywords.AddWebKeywordTable(new Dictionary<string, string> { { "Options.CodeCompletion", "General_Code_Completion" } });
        CommonHelpKeywords.AddKeywordTable(new Hashtable { { "Options.CodeCompletion", 7 } });
        Assert.Throws<ArgumentException>(() => CommonHelpKeywords.AddKeywordTable(new Hashtable { { "Options.CodeCompletion", 7 } }));

        // F1 on the keyword (ShowHelpFromF1Keyword) opens this URL: the documentation site of the setting.
        Assert.Equal("http://localhost/docs/", help.GetUrlFromKeyword("Options.CodeCompletion"));
      }
      finally
      {
        File.Delete(SiteShell.ConfigurationFile);
        ServiceRegistrations.Restore(replaced, previous);
      }
    }
  }
}
