using System;
using System.Data;

namespace Devart.Common
{
  /// <summary>A message the server sent while a script's statement ran: its text, where the statement stands, its severity and code.</summary>
  internal class ScriptMessage
  {
  }
}
