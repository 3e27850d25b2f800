// Stand-in for the merge tool's COM application classes (versions 6.0, 6.5 and 7.0). The studio
// finds an installed tool by the class id's local server in the registry; these classes carry no
// class id of the tool, so no installation is found and the studio's own compare view is used.
namespace Araxis.Merge60
{
  public class Application { }
}

namespace Araxis.Merge65
{
  public class Application { }
}

namespace Araxis.Merge70
{
  public class Application { }

  public class Application2 { }
}
