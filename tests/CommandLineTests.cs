using System;
using System.Collections;
using System.Linq;
using Xunit;

namespace Tests
{
  // The shell's command line (000_Core), as PkgDefFileUpdater builds it too; reached by name so that
  // it is the same class whichever assembly holds it.
  public class CommandLineTests
  {
    static object Parse(string line, params object[] args)
    {
      object commandLine = Activator.CreateInstance(Type.GetType("Devart.Shell.CommandLine, PkgDefFileUpdater"), args);
      Call(commandLine, "Parse", line);
      return commandLine;
    }

    static object Call(object o, string method, params object[] args)
    {
      return o.GetType().GetMethod(method, args.Select(a => a.GetType()).ToArray()).Invoke(o, args);
    }

    static object Get(object o, string property)
    {
      return o.GetType().GetProperty(property).GetValue(o);
    }

    static string[] Attributes(object option, string property)
    {
      return ((IEnumerable)Get(option, "Attributes")).Cast<object>().Select(a => (string)Get(a, property)).ToArray();
    }

    [Fact]
    public void TheCommandIsTheFirstSwitchThatIsNotTheShellsOwn()
    {
      object c = Parse("\"C:\\Program Files\\Studio\\studio.exe\" /nosplash /schemacompare /source connection:\"Data Source=a\" /log:\"c:\\x y.log\" >out.txt",
        '/', ':', new[] { "nosplash", "splash", "time" });

      Assert.Equal(@"C:\Program Files\Studio\studio.exe", Get(c, "ExecutablePath"));
      Assert.Equal("schemacompare", Get(c, "Argument"));
      Assert.Equal("out.txt", Get(c, "OutputRedirect"));
      Assert.True((bool)Call(c, "HasOption", "NoSplash") && (bool)Call(c, "HasOption", "log") && !(bool)Call(c, "HasOption", "time"));
      Assert.Equal(@"c:\x y.log", Get(Call(c, "GetOption", "log"), "Value"));
      object source = Call(c, "GetOption", "source");
      Assert.Equal(new[] { "connection" }, Attributes(source, "Name"));
      Assert.Equal(new[] { "Data Source=a" }, Attributes(source, "Value"));
    }

    [Fact]
    public void FilesBeforeAnySwitchAreTheAttributesOfTheUnnamedOption()
    {
      object c = Parse("studio.exe a.sql \"b c.sql\"", '/', ':', new[] { "nosplash" });

      Assert.Equal(string.Empty, Get(c, "Argument"));
      Assert.Equal(new[] { "a.sql", "b c.sql" }, Attributes(Call(c, "GetOption", string.Empty), "Value"));
    }

    [Fact]
    public void AnExternalToolLineSplitsIntoTheProgramAndItsArguments()
    {
      object c = Parse("\"C:\\diff tools\\diff.exe\" \"/t:{2} x\" \"a b\"");

      Assert.Equal(@"C:\diff tools\diff.exe", Get(c, "ExecutablePath"));
      Assert.Equal("\"/t:{2} x\" \"a b\"", Get(c, "ArgumentLine"));
    }

    // The help lists each option beside its description; a description may end its lines with a lone carriage return.
    [Fact]
    public void AHelpDescriptionEndingInACarriageReturnIsListed()
    {
      string help = new Devart.Shell.CommandLineOutputFormatter().FormatOptionsDescription(
        new System.Collections.Generic.Dictionary<string, string> { { "/nosplash", "Starts without the splash screen.\r" } }, null);

      Assert.Equal("/nosplash  Starts without the splash screen.", help);
    }
  }
}
