using System;

namespace Devart.SytaTor.LanguageService
{
  public delegate void BeforeRenameHandler(object sender, EventArgs e);
}
