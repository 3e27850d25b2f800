using System;

namespace Devart.SytaTor
{
  [AttributeUsage(AttributeTargets.All)]
  public class EncryptedAttribute : Attribute
  {
  }
}
