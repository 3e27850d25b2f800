/*
 * Computes where to move the caret for begin/end navigation. GetViewModel first tries
 * NavigateToPair, which finds the syntax node at the position. If that node's start and stop token
 * types match a registered pair, it jumps from one keyword to the other. Otherwise it falls back
 * to NavigateIntoInsertMarker, which jumps to the first span of the insert-marker group under the
 * position. A null result means there is no target.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.ZalbeLia.Core.ContextDetection;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Interfaces;
using Devart.SytaTor.ZalbeLia.Core.Features.Highlight;
using Devart.SytaTor.ZalbeLia.Core.Features.Navigation;
using Devart.Shell;

namespace Devart.SytaTor.ZalbeLia.Core.Features.Navigation
{
	using LanguageService = Devart.Shell.LanguageService;

	public class NavigateToBeginEndViewModelProvider : IZalbeLiaViewModelProvider
	{
		private readonly IInsertMarkersDataProvider _markerDataProvider;
		private readonly IDbEditorSource _source;
		private readonly SortedList<string, ICollection<KeywordPair>> _keywords = new SortedList<string, ICollection<KeywordPair>>();

		public NavigateToBeginEndViewModelProvider(IIocContainer container, IDbEditorSource source, IStringListEx lines)
		{
			_source = source;
			_markerDataProvider = container.Resolve<IInsertMarkersDataProvider>(source, lines);
			var schema = (SqlSyntaxSchema)container.Resolve<ISyntaxSchema>();
			// Registers the schema's begin and end tokens as the only pair under the key that
			// Accept reads.
			_keywords.Add("GoToBeginEnd", new List<KeywordPair>().AddStart(schema.BeginToken).AddEnd(schema.EndToken));
		}

		public object GetViewModel(ContextProcessData result)
		{
			return NavigateToPair(result.Request.AbsolutePosition) ?? NavigateIntoInsertMarker(result.Request.AbsolutePosition);
		}

		NavigateToBeginEndViewModel NavigateIntoInsertMarker(Point point)
		{
			HighlightViewModel items = _markerDataProvider.GetInsertMarkersData(point);
			// A Contains result of 0 is taken as the point lying inside the span. The
			// null-conditional yields null when there is no marker data.
			HighlightViewModelItem item = items?.Items.FirstOrDefault(f => f.Span.Contains(point) == 0);
			if (item == null)
				return null;
			HighlightViewModelGroup group = items.Groups[item.GroupId];
			// Targets the start of the group's first span, whichever span of the group the caret
			// was in.
			return new NavigateToBeginEndViewModel { Point = group.Items.First().Start };
		}

		NavigateToBeginEndViewModel NavigateToPair(Point point)
		{
			LanguageService.ICodeNode node = _source.Tree.GetNode(point);
			LanguageService.ICodeToken[] start = node.StartTokens;
			LanguageService.ICodeToken[] end = node.StopTokens;
			if (start != null && end != null && Accept("GoToBeginEnd", start, end))
			{
				TextSpan s1 = new TextSpan(start.First().TextSpan.Start, start.Last().TextSpan.End);
				TextSpan s2 = new TextSpan(end.First().TextSpan.Start, end.Last().TextSpan.End);

				// From inside the start keyword, the caret goes to the start of the end keyword.
				// From inside the end keyword, it goes to the end of the start keyword.
				if (s1.Contains(point) == 0)
					return new NavigateToBeginEndViewModel { Point = s2.Start };
				if (s2.Contains(point) == 0)
					return new NavigateToBeginEndViewModel { Point = s1.End };
			}
			return null;
		}

		bool Accept(string key, LanguageService.ICodeToken[] start, LanguageService.ICodeToken[] end)
		{
			// Token types must match the pair element by element and in count. Indexing with an
			// unregistered key throws.
			foreach (KeywordPair pair in _keywords[key])
				if (pair.Start.SequenceEqual(start.Select(t => t.Type)))
					if (pair.End.SequenceEqual(end.Select(t => t.Type)))
						return true;

			return false;
		}
	}
}
