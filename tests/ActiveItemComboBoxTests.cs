using System;
using System.Collections.Generic;
using System.IO;
using Devart.Shell.Common.Utils;
using Devart.Shell.Controls;
using Devart.SytaTor;
using DevExpress.XtraEditors.Controls;
using Xunit;

namespace Tests
{
  // The combo boxes with an active item ("Refresh...", "Manage connections...") that 035's database list and
  // 044's connection list build on fill their list through the Initialize handlers or the objects getter; the new
  // documents and temporary files of the connected documents get names of their own.
  public class ActiveItemComboBoxTests
  {
    private static ComboBoxWithActiveItem CreateBox(List<bool> asked)
    {
      ComboBoxWithActiveItem box = new ComboBoxWithActiveItem();
      box.Properties.ActiveItem = "Refresh...";
      box.ObjectsGetter = force => { asked.Add(force); return new[] { "master", "model" }; };
      return box;
    }

    [Fact]
    public void SetValue_FillsTheListThroughTheGetter_ActiveItemLast()
    {
      List<bool> asked = new List<bool>();
      using (ComboBoxWithActiveItem box = CreateBox(asked))
      {
        box.ForceRefresh = true;
        box.SetValue("model");

        Assert.Equal(new[] { true }, asked);
        Assert.False(box.ForceRefresh);
        Assert.Equal(3, box.Properties.Items.Count);
        Assert.Equal("Refresh...", box.Properties.Items[2].Value);
        Assert.Equal("model", box.Properties.SelectedItem);

        box.SetValue("master");
        Assert.Single(asked);
      }
    }

    [Fact]
    public void Fill_CancelledByInitialize_OrRefilledAfterClear_OrFirstObjectWhenItMayNotStayEmpty()
    {
      List<bool> asked = new List<bool>();
      using (ComboBoxWithActiveItem box = CreateBox(asked))
      {
        bool cancel = true;
        box.Initialize += (sender, e) => e.Cancel = cancel;
        Assert.False(box.Properties.InitializeObjects());
        Assert.False(box.Initialized);
        Assert.Empty(asked);

        cancel = false;
        box.CanBeEmpty = false;
        Assert.True(box.Properties.InitializeObjects());
        Assert.Equal("master", box.Properties.SelectedItem);

        box.Clear();
        Assert.False(box.Initialized);
        Assert.Null(box.EditValue);
        box.SetValue("model");
        Assert.Equal(2, asked.Count);
        Assert.Equal("model", box.Properties.SelectedItem);
      }
    }

    [Fact]
    public void NewSqlDocumentsAndTemporaryFiles_GetNamesOfTheirOwn()
    {
      Assert.Equal("Query.sql", DocumentUtils.GenerateSqlMoniker("Query.sql", "Code"));
      Assert.NotEqual(DocumentUtils.GenerateSqlMoniker(string.Empty, "Code"), DocumentUtils.GenerateSqlMoniker(null, "Design"));

      string baseName = Path.Combine(Path.GetTempPath(), "h12g-" + Guid.NewGuid().ToString("N"));
      Assert.Equal(baseName + ".tmp", FileUtils.GetUniqueFileName(baseName, ".tmp"));
      File.WriteAllText(baseName + ".tmp", "x");
      try
      {
        Assert.Equal(baseName + "1.tmp", FileUtils.GetUniqueFileName(baseName, ".tmp"));
      }
      finally
      {
        File.Delete(baseName + ".tmp");
      }
    }
  }
}
