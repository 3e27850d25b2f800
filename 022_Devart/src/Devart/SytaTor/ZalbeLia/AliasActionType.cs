/*
 * Choice between a custom alias action and producing no alias.
 */
namespace Devart.SytaTor.ZalbeLia
{
  public enum AliasActionType
  {
    Custom,
    NoAlias,
  }
}
