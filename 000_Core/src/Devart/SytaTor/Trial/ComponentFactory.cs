// Stand-in for the licence-server client library (which no served package holds): it accepts no key,
// so the product is never licensed and the evaluation counts as expired.
using System;
using Devart.Shell;

namespace Devart.SytaTor.Trial
{
  /// <summary>Creates the licence client's parts.</summary>
  public static class ComponentFactory
  {
    public static void RegisterProduct(IProductInfo product) { }
    public static T Create<T>() { return Create<T>(new object[0]); }
    public static T Create<T>(object[] args)
    {
      if (typeof(T).IsInterface || typeof(T).IsAbstract)
        throw new OperationCanceledException(LocalizerHelper.GetString("ProductActivationLicenseFileNotFound"));
      return (T)Activator.CreateInstance(typeof(T));
    }
  }
}
