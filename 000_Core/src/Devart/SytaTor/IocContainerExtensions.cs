using System;
using Devart.Shell;

namespace Devart.SytaTor
{
  public static class IocContainerExtensions
  {
    /// <summary>The SQL language service of the provider whose container this is.</summary>
    public static IDbLanguageService ResolveDbLanguage(this IIocContainer container)
    {
      return container.Resolve<IDbLanguageService>();
    }

    /// <summary>The language service that makes the provider's code sources (the SQL language service).</summary>
    public static IDbLanguageService ResolveLanguage(this IIocContainer container)
    {
      return container.ResolveDbLanguage();
    }
  }
}
