/*
 * Keyword predicates and the filter sets that describe which declaration types a code context
 * accepts. Each KeywordFilter predicate returns true for one category: functions other than
 * phrases, data types, charsets, or keywords with the Scope flag. CodeContextTypes keeps type,
 * owner and local owner bit sets and merges further types through Apply.
 */
using System;

using Devart.SytaTor.DeclarationRepository;
using Devart.Shell.Common;

namespace Devart.SytaTor.ZalbeLia
{
	public static class KeywordFilter
	{
		public static Predicate<KeywordItem> ExcludeFunction = ( KeywordItem keyword ) =>
		{
			// Phrase items are left out even when they are marked as functions.
			return ( keyword.IsFunction && !( keyword is PhraseItem ) );
		};

		public static Predicate<KeywordItem> ExcludeDataType = ( KeywordItem keyword ) =>
		{
			return keyword.IsDataType;
		};

		public static Predicate<KeywordItem> ExcludeCharset = ( KeywordItem keyword ) =>
		{
			return keyword.IsCharset;
		};

		public static Predicate<KeywordItem> ExcludeScope = ( KeywordItem keyword ) =>
		{
			return (keyword.Category & KeywordItem.KeywordCategory.Scope ) == KeywordItem.KeywordCategory.Scope;
		};

	}
	public class CodeContextTypes
	{
		public CodeContextTypes( BitSet types, BitSet ownerTypes, BitSet localOwnersFilter, BitSet localOwnersMask, Predicate<KeywordItem> keywordsFilter, bool extend )
		{
			TypesFilter = types;
			OwnerTypesFilter = ownerTypes;
			LocalOwnersFilter = localOwnersFilter;
			LocalOwnersMask = localOwnersMask;
			KeywordsFilter = keywordsFilter;
			Extend = extend;
		}

		/// <summary>
		/// Removes types from source when Extend is false and adds them when true; null types
		/// returns source unchanged. With source {A, B} and types {B}, this gives {A} or {A, B}.
		/// </summary>
		public BitSet Apply( BitSet source, BitSet types )
		{
			if( types == null )
			{
				return source;
			}
			if( !Extend )
			{
				return ( source & ~types );
			}
			return source | types;
		}


		public bool Extend
		{
			get;
			private set;
		}

		public BitSet TypesFilter
		{
			get;
			private set;
		}

		public BitSet OwnerTypesFilter
		{
			get;
			private set;
		}

		public BitSet LocalOwnersFilter
		{
			get;
			private set;
		}

		public BitSet LocalOwnersMask
		{
			get;
			private set;
		}

		public Predicate<KeywordItem> KeywordsFilter
		{
			get;
			private set;
		}

	}
}
