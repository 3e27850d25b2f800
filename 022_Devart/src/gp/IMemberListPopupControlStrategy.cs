/*
 * Exposes the list of text colors that a member-list popup strategy supplies.
 */
namespace gp;

using Devart.SytaTor.ZalbeLia.Core;
using Devart.SytaTor.ZalbeLia.Core.Features.MemberList;
using Devart.Windows.Forms;
using System.Collections.Generic;

internal interface IMemberListPopupControlStrategy
{
    List<TextColor> TextColors { get; }
}
