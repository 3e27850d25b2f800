/*
 * Holds pairs of opening and closing token-type sequences, with a fluent way to register them.
 * AddStart captures the start tokens and returns a builder. AddEnd on that builder adds the
 * finished pair to the collection and returns the collection, so calls chain as
 * list.AddStart(a).AddEnd(b).
 */
using System.Collections.Generic;
using Devart.Shell;
using Devart.Shell.LanguageService;

namespace Devart.SytaTor.ZalbeLia.Core.Features.Navigation
{
	public class KeywordPair
	{
		/// <summary>
		/// Token type codes, compared in order against a node's tokens. The arrays are stored as
		/// passed, not copied.
		/// </summary>
		private readonly int[] _start;
		private readonly int[] _end;
		public KeywordPair(int[] start, int[] end)
		{
			_start = start;
			_end = end;
		}

		public int[] Start { get { return _start; } }
		public int[] End { get { return _end; } }
	}

	public static class PairKeywordExtension
	{
		public static IKeywordPairCollectionConstructor AddStart(this ICollection<KeywordPair> parent, params int[] startTokens)
		{
			return new KeywordPairCollectionConstructor(parent, startTokens);
		}

		class KeywordPairCollectionConstructor : IKeywordPairCollectionConstructor
		{
			private readonly ICollection<KeywordPair> _parent;
			private readonly int[] _start;
			public KeywordPairCollectionConstructor(ICollection<KeywordPair> parent, int[] start)
			{
				_parent = parent;
				_start = start;
			}

			public ICollection<KeywordPair> AddEnd(params int[] endTokens)
			{
				// Nothing is added until AddEnd runs, so an AddStart with no AddEnd leaves the
				// collection unchanged.
				_parent.Add(new KeywordPair(_start, endTokens));
				return _parent;
			}
		}
		public interface IKeywordPairCollectionConstructor
		{
			ICollection<KeywordPair> AddEnd(params int[] endTokens);
		}
	}
}
