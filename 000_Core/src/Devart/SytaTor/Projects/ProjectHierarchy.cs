using System;

namespace Devart.SytaTor.Projects
{
  public class ProjectHierarchy
  {
  }
}
