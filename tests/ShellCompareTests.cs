using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using Devart.Shell;
using Devart.Shell.Compare;
using Xunit;

namespace Tests
{
  // 065's compare services (Devart.Shell.Compare): two option sets are compared by assigning one
  // onto a copy of the other and collecting the categories that change; a compared file is read
  // into lines by StreamingTextFileReader.
  public class ShellCompareTests
  {
    static string[] ReadLines(byte[] bytes)
    {
      Type reader = typeof(IOptionGroup).Assembly.GetType("Devart.Shell.Compare.StreamingTextFileReader", true);
      object instance = Activator.CreateInstance(reader, new MemoryStream(bytes));
      return (string[])reader.GetMethod("ReadLines").Invoke(instance, null);
    }

    [Fact]
    public void TwoOptionSetsDifferInTheCategoriesThatChangeWhenOneIsAssigned()
    {
      var left = new CompareOptions();
      var right = new CompareOptions();
      Assert.True(left.Equals(right));

      // The block colours as the options file stores them: invariant strings.
      right.ModifiedColorEx = "255, 200, 0";
      right.MissingColorEx = left.MissingColorEx;
      Assert.Equal(Color.FromArgb(255, 200, 0).ToArgb(), right.ModifiedColor.ToArgb());
      Assert.False(left.Equals(right));
      Assert.False(left.Equals(right, CompareOptionsBase.CommonCategory));
      // A category in which nothing differs finds no difference.
      Assert.True(left.Equals(right, new object()));
      // The comparison leaves both sides as they were.
      Assert.Equal(DefaultColors.DefaultModifiedBlockColor, left.ModifiedColor);

      // Assigning raises one change for the whole set, naming the changed category.
      var events = new List<CompareOptionsChangeEventArgs>();
      left.OptionChanged += (sender, args) => events.Add(args);
      left.Assign(right);
      Assert.Single(events);
      Assert.True(events[0].IsCategoryChanged(CompareOptionsBase.CommonCategory));
      Assert.True(left.Equals(right));

      // Nested updates hold the change back until the outermost EndUpdate.
      left.BeginUpdate();
      left.NewColor = Color.Blue;
      left.MovedColor = Color.Gray;
      Assert.Single(events);
      left.EndUpdate();
      Assert.Equal(2, events.Count);
      Assert.False(left.Equals(right));
      Assert.True(((CompareOptions)left.Clone()).Equals(left));
    }

    [Fact]
    public void AnOpaqueForeColourCoversTheBackColourWhenBlended()
    {
      Color fore = Color.FromArgb(255, 200, 100, 50);
      Assert.Equal(Color.FromArgb(200, 100, 50).ToArgb(), ColorProvider.AlphaBlend(Color.White, fore).ToArgb());
    }

    [Fact]
    public void ACompareInputIsSplitIntoLinesByItsMarkOrItsBytes()
    {
      // A byte-order mark chooses the encoding; CR, LF, CR LF and U+2028 each end one line, and a
      // final line break leaves an empty last line.
      var unicode = new List<byte>(Encoding.Unicode.GetPreamble());
      unicode.AddRange(Encoding.Unicode.GetBytes("select\r\nfrom\rt\nwhere\u2028\u00e9\n"));
      Assert.Equal(new[] { "select", "from", "t", "where", "\u00e9", "" }, ReadLines(unicode.ToArray()));

      // Without a mark UTF-8 is tried first ...
      Assert.Equal(new[] { "a\u00e9", "b" }, ReadLines(Encoding.UTF8.GetBytes("a\u00e9\r\nb")));
      // ... and bytes that are no UTF-8 are read again from the start in the system's encoding.
      byte[] ansi = { 0x61, 0xE9, 0x0D, 0x0A, 0x62 };
      Assert.Equal(Encoding.Default.GetString(ansi).Split(new[] { "\r\n" }, StringSplitOptions.None), ReadLines(ansi));
    }
  }
}
