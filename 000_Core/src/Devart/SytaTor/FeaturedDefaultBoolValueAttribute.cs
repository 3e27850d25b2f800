using System;
using System.ComponentModel;
using Devart.Shell;

namespace Devart.SytaTor
{
  /// <summary>
  /// The default of a bool option that depends on a feature of the product: true where the shell's feature list
  /// (IFeaturesService) has the named feature, false where it has not (or before the shell has one). Option groups
  /// read it as the member's DefaultValue.
  /// </summary>
  [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
  public sealed class FeaturedDefaultBoolValueAttribute : DefaultValueAttribute
  {
    public FeaturedDefaultBoolValueAttribute(string feature)
      : base(false)
    {
      Feature = feature;
    }

    public string Feature { get; }

    public override object Value
    {
      get
      {
        IFeaturesService features = ServiceManager.Features;
        return features != null && features.IsAvailable(Feature);
      }
    }
  }
}
