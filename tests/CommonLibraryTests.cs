using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Text;
using Devart.Shell;
using Devart.Shell.Common.OptionGroup;
using Devart.SytaTor;
using Devart.SytaTor.Excel;
using Xunit;

namespace Tests
{
  // The studio's common library (046): the connected tasks' /options switch read into an option group, and
  // the Excel cell references of the data import and export.
  public class CommonLibraryTests
  {
    public class CopyOptions : OptionGroup
    {
      [Persistent, DefaultValue(false)]
      public bool Recreate { get; set; }

      [Persistent, DefaultValue(100), DisplayName("Rows a batch")]
      public int BatchSize { get; set; }
    }

    static CommandLineOptionsReader Reader(CopyOptions options)
    {
      var reader = new CommandLineOptionsReader(options);
      reader.RegisterOption("recreate", "Recreate", CommandLineOptionsReader.BoolReader);
      reader.RegisterOption("batchsize", "BatchSize", value => int.Parse(value), "bs");
      return reader;
    }

    // The shell's command line stands in PkgDefFileUpdater too: the studio's own is reached by name.
    static object Options(string line)
    {
      dynamic commandLine = Activator.CreateInstance(typeof(CommandLineOptionsReader).Assembly.GetType("Devart.Shell.CommandLine"));
      commandLine.Parse("studio.com /copydatabase " + line);
      return commandLine.GetOption("options");
    }

    static void Read(CommandLineOptionsReader reader, string line)
    {
      ((dynamic)reader).ReadOptions((dynamic)Options(line));
    }

    [Fact]
    public void TheOptionsSwitchSetsTheTaskOptionsByLongAndShortNames()
    {
      var options = new CopyOptions();
      CommandLineOptionsReader reader = Reader(options);
      Read(reader, "/options Recreate:YES bs:500");
      Assert.True(options.Recreate);
      Assert.Equal(500, options.BatchSize);
      Assert.Equal("batchsize, bs: Rows a batch" + Environment.NewLine + Environment.NewLine, reader.GetOptionsDescription());
    }

    [Fact]
    public void AWrongSwitchIsAUsageErrorAndAWrongValueEndsWithTheInvalidValueCode()
    {
      var options = new CopyOptions();
      dynamic usage = Assert.ThrowsAny<Exception>(() => Read(Reader(options), "/options bs:7 nosuch:1"));
      Assert.Equal("Devart.Shell.CommandLineUsageException", usage.GetType().FullName);
      Assert.Equal(Devart.Shell.CommandLineExitCodes.UsageError, (int)usage.ExitCode);
      Assert.Equal(7, options.BatchSize);

      var invalid = Assert.Throws<CommandLineException>(() => Read(Reader(options), "/options recreate:maybe"));
      Assert.Equal(Devart.SytaTor.CommandLineExitCodes.InvalidArgumentValue, invalid.ExitCode);
      Assert.False(options.Recreate);
      CommandLineOptionsReader reader = Reader(options);
      Assert.Throws<ArgumentException>(() => reader.RegisterOption("rows", "BatchSize", null, "bs"));
    }

    [Fact]
    public void ExcelCellReferencesTurnIntoCellIndexesAndBack()
    {
      Assert.Equal(new Point(27, 11), ExcelHelper.ExcelCoordinateToPoint("AB12", false));
      Assert.Equal("AZ1", ExcelHelper.PointToExcelCoordinate(new Point(51, 0), false));
      Assert.Equal("XFD1048576", ExcelHelper.PointToExcelCoordinate(new Point(16383, 1048575), true));
      Assert.Equal(new Rectangle(0, 0, 3, 3), ExcelHelper.ParseExcelRange("A1:C3", false));
      string[] names = ExcelHelper.GetExcelColumnNames(28);
      Assert.Equal(new[] { "A", "Z", "AA", "AB" }, new[] { names[0], names[25], names[26], names[27] });
    }

    [Fact]
    public void LowercaseReferencesAndRangesPastA1GiveTheirOwnCells()
    {
      Assert.Equal(new Point(27, 11), ExcelHelper.ExcelCoordinateToPoint("ab12", false));
      Assert.Equal(new Rectangle(1, 1, 2, 2), ExcelHelper.ParseExcelRange("B2:C3", false));
    }

    [Fact]
    public void ExcelReferencesOutsideTheSheetOrMalformedAreRefused()
    {
      Assert.Equal(new Point(256, 0), ExcelHelper.ExcelCoordinateToPoint("IW1", true));
      Assert.Throws<ArgumentException>(() => ExcelHelper.ExcelCoordinateToPoint("IW1", false));
      Assert.Throws<ArgumentException>(() => ExcelHelper.ExcelCoordinateToPoint("A65537", false));
      Assert.Throws<ArgumentException>(() => ExcelHelper.ExcelCoordinateToPoint("7B", true));
      Assert.Throws<ArgumentException>(() => ExcelHelper.ExcelCoordinateToPoint("B-7", true));
      Assert.Throws<ArgumentException>(() => ExcelHelper.PointToExcelCoordinate(new Point(-1, 0), true));
      Assert.Equal(Rectangle.Empty, ExcelHelper.ParseExcelRange("A1", true));
      Assert.Empty(ExcelHelper.GetExcelColumnNames(0));
    }

    [Fact]
    public void ATextAppendedToAFilledCacheIsReadBackWhole()
    {
      var stream = new MemoryStream();
      stream.Write(Encoding.UTF8.GetBytes("select 1"), 0, 8);
      stream.Position = 0;
      var writer = (ITextCacheWriter)Activator.CreateInstance(typeof(ITextCacheWriter).Assembly.GetType("Devart.SytaTor.TextCacheWriter"), stream);
      long offset = writer.Position;
      writer.Write("select 2");
      var reader = (ITextCacheReader)Activator.CreateInstance(typeof(ITextCacheWriter).Assembly.GetType("Devart.SytaTor.TextCacheReader"), stream);
      Assert.Equal("select 1", reader.Read(new ObjectCacheInfo { Offset = 0, Length = 8 }));
      Assert.Equal("select 2", reader.Read(new ObjectCacheInfo { Offset = offset, Length = 8 }));
    }
  }
}
