/*
 * Declares a property through which implementers expose their list of TextColor entries.
 */
using System.Collections.Generic;
using Devart.SytaTor.ZalbeLia.Core.Features.MemberList;
namespace yIqT
{
  internal interface ITextColorsHolder
  {
    List<TextColor> TextColors { get; }
  }
}
