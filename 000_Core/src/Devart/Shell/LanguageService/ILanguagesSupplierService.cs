using System;
using System.Runtime.InteropServices;

namespace Devart.Shell.LanguageService
{
  /// <summary>
  /// Gives the language services (the syntax support of a language) registered for the program,
  /// each loaded from its module when first asked for.
  /// </summary>
  [Guid("77226C8B-8A99-4DE0-A68B-0388A82B5158")]
  public interface ILanguagesSupplierService : IService
  {
    /// <summary>The language service of the id; null when none is registered.</summary>
    ILanguageService GetLanguageService(Guid languageServiceId);
  }
}
