using System;

namespace Devart.Ole.UndoManager
{
  public class SqlBuffer
  {
  }
}
