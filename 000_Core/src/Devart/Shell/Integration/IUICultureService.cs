using System.Globalization;

namespace Devart.Shell.Integration
{
  /// <summary>
  /// The culture whose language resources the program's assemblies are localized to.
  /// </summary>
  public interface IUICultureService
  {
    CultureInfo ResourcesLanguage { get; }
  }
}
