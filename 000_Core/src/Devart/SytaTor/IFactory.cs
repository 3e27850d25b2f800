using System;

namespace Devart.SytaTor
{
  /// <summary>A maker of a provider's objects by their name ("Factory", "DdlGenerator", "ObjectFindProvider"...).</summary>
  public interface IFactory
  {
    object CreateObject(string objectType);
  }
}
