/*
 * Produces the quick info view model for a position, starting from a completion item, a
 * declaration path, or detected syntax and code contexts.
 */
using System.Drawing;
using Devart.SytaTor;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia.Core.Features.Common;
using Devart.Shell;
using Devart.SytaTor.ZalbeLia.Core.ContextDetection;
using Devart.SytaTor.ZalbeLia.Core.Features.MemberList;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Models;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Interfaces;

namespace Devart.SytaTor.ZalbeLia.Core.Features.QuickInfo
{
	public interface IQuickInfoDataProvider
	{
		QuickInfoViewModel GetData(ICompletionItem item, Point position);

		QuickInfoViewModel GetData(DeclarationPath path, Point position);

		QuickInfoViewModel GetData(IQuickInfoContext syntaxContext, ICodeContext codeContext, Point position);
	}
}
