using Xunit;

namespace Tests
{
  public class SetupUtilsTests
  {
    // As the installer calls it: on this machine (Mono's own registry, no setup COM server) no
    // Visual Studio is found, and the VS2017 query's failure is taken as "not installed".
    [Fact]
    public void InstallerFindsNoVisualStudioOnThisMachine()
    {
      Assert.False(SetupUtils.SetupUtils.VS2017Installed());
      Assert.False(SetupUtils.SetupUtils.VS2015Installed());

      string dir;
      Assert.Equal(0, SetupUtils.SetupUtils.GetVSDir("VS14", out dir, 260));
      Assert.Equal("", dir);
      Assert.Equal(0, SetupUtils.SetupUtils.GetVSDir("VS17_1", out dir, 260));
      Assert.Equal("", dir);
    }
  }
}
