using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq.Expressions;
using System.Reflection;
using System.Xml;
using Devart.Shell;
using Xunit;

namespace Tests
{
  // The settings wizard's file (071 UserSettingsManager, UserSettingsExport.cs) as Tools > Manage settings
  // reads it on import: Browse lists the file's categories, Execute imports those the user keeps.
  public class UserSettingsFileTests
  {
    static Type ShellType(string name)
    {
      return typeof(IOptionGroup).Assembly.GetType(name, true);
    }

    [Fact]
    public void ImportSkipsUnknownAndEmptySettingsAndABrokenFileGoesToTheErrorHandler()
    {
      Type manager = ShellType("Devart.Shell.UserSettingsManager");
      Type info = ShellType("Devart.Shell.UserSettingInfo");
      // The wizard's handler (UserSettingsWizard.UserSettingsManager_OnErrorOccured) marks the operation failed.
      var errors = new List<Exception>();
      ParameterExpression[] p = { Expression.Parameter(info), Expression.Parameter(typeof(IUserSettings)),
        Expression.Parameter(typeof(Exception)), Expression.Parameter(typeof(bool).MakeByRefType()) };
      Delegate handler = Expression.Lambda(ShellType("Devart.Shell.UserSettingsProcessErrorHandler"),
        Expression.Call(Expression.Constant(errors), "Add", null, p[2]), p).Compile();
      var chosen = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(info));
      chosen.Add(Activator.CreateInstance(info, Guid.Empty, "Environment"));

      string file = Path.GetTempFileName();
      try
      {
        File.WriteAllText(file, "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<UserSettings Version=\"1.2\">\n" +
          "  <Settings Category=\"Retired\" Controller=\"\"><General><Font>Arial</Font></General></Settings>\n" +
          "  <Settings Controller=\"\"><General><Font>Arial</Font></General></Settings>\n" +
          "  <Settings Category=\"Environment\" Controller=\"\" />\n</UserSettings>\n");
        var listed = (IEnumerable)manager.GetMethod("GetSettingsFromFile").Invoke(null, new object[] { file });
        var categories = new List<string>();
        foreach (object setting in listed)
          categories.Add((string)info.GetField("Category").GetValue(setting));
        Assert.Equal(new[] { "Retired", null, "Environment" }, categories);
        // No setting of the file is both chosen and non-empty: no controller is asked, nothing fails.
        Assert.True((bool)manager.GetMethod("ImportSettings").Invoke(null, new object[] { file, chosen, handler }));
        Assert.Empty(errors);

        File.WriteAllText(file, "<UserSettings Version=\"1.2\">\n  <Settings Category=\"Retired\" Controller=\"\"><General>");
        Assert.True((bool)manager.GetMethod("ImportSettings").Invoke(null, new object[] { file, chosen, handler }));
        Assert.IsType<XmlException>(Assert.Single(errors));
        var error = Assert.Throws<TargetInvocationException>(() => manager.GetMethod("GetSettingsFromFile").Invoke(null, new object[] { file }));
        Assert.IsType<MessageException>(error.InnerException);
      }
      finally
      {
        File.Delete(file);
      }
    }

    [Fact]
    public void TheSmtpSettingsStandUnderEnvironmentWhenNoOtherProviderIsListedBefore()
    {
      // UserSettingsService.EnsureTree puts an option under a category that its provider or an earlier export declares.
      var export = Moq.Mock.Of<IExportDefinition>(e => e.Type == ShellType("Devart.Shell.OptionPages.SmtpSettingsProvider").AssemblyQualifiedName);
      var mef = new Moq.Mock<IMefService>();
      mef.Setup(m => m.GetExports<IUserSettings>()).Returns(new[] { export });
      Guid[] ids = { typeof(IMefService).GUID };
      ServiceInfo[] saved = ServiceRegistrations.Save(ids);
      try
      {
        ServiceManager.AddService(ids[0], mef.Object);
        var service = (ICacheable)Activator.CreateInstance(ShellType("fE2I.UserSettingsService"), true);
        var cache = new MemoryStream();
        service.SaveToCache(cache);
        cache.Position = 0;
        service.LoadFromCache(cache);
        object setting = Assert.Single((IEnumerable)service.GetType().GetProperty("Settings").GetValue(service));
        Assert.Equal("Smtp", ShellType("fE2I.mQ98").GetField("gQ9Z").GetValue(setting)); // the option the entry is stored under
      }
      finally
      {
        ServiceRegistrations.Restore(ids, saved);
      }
    }
  }
}
