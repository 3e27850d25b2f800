/*
 * Keeps an ordered list of NamePart entries on top of CollectionBase. The Add helpers build a part
 * from loose names and can wrap the name, and each other field that is not null or empty, in the
 * quote characters from QuoteOptions. Removing a part, singly or through Clear, first has the
 * PartList metadata record the text span the part occupied. That metadata reads the parts through
 * this same collection, so the removal hooks depend on the item still being in place.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Reflection;

namespace Devart.Common
{
	[DefaultMember("Item")]
	[ListBindable(false)]
	internal sealed class PartCollection : CollectionBase
	{
		private QuoteOptions quoteOptions;

		private PartList metadata;

		private readonly bool option;

		internal PartCollection(QuoteOptions quoteOptions, string caption, bool option)
		{
			this.metadata = new PartList(this, caption);
			this.option = option;
			this.quoteOptions = quoteOptions;
		}

		public NamePart Item(int index)
		{
			return (NamePart)base.List[index];
		}

		/// <summary>
		/// A replacement for a positioned part takes over that part's start and end and is
		/// invalidated, so it sits in the old slot of the text; if the old part is unpositioned,
		/// the new part keeps its own positions.
		/// </summary>
		public void Item(int index, NamePart part)
		{
			NamePart current = (NamePart)base.List[index];
			if (current.StartIndex != -1)
			{
				part.StartIndex = current.StartIndex;
				part.EndIndex = current.EndIndex;
				part.Invalidate();
			}
			base.List[index] = part;
		}

		public NamePart AddByName(string name)
		{
			NamePart part = new NamePart(name);
			this.AddPart(part);
			return part;
		}

		public NamePart AddQuoted(string name, bool quote)
		{
			NamePart part = new NamePart((quote ? this.Quote(name) : name));
			this.AddPart(part);
			return part;
		}

		/// <summary>
		/// The server field is left empty here.
		/// </summary>
		public NamePart AddQualified(string database, string schema, string name, string alias)
		{
			NamePart part = new NamePart(database, schema, name, alias);
			this.AddPart(part);
			return part;
		}

		public NamePart AddQualifiedQuoted(string database, string schema, string name, string alias, bool quote)
		{
			// Quoting wraps the name and every other field that is not null or empty.
			NamePart part = new NamePart((quote && !string.IsNullOrEmpty(database) ? this.Quote(database) : database), (quote && !string.IsNullOrEmpty(schema) ? this.Quote(schema) : schema), (quote ? this.Quote(name) : name), (quote && !string.IsNullOrEmpty(alias) ? this.Quote(alias) : alias));
			this.AddPart(part);
			return part;
		}

		public NamePart AddFull(string server, string database, string schema, string name, string alias)
		{
			NamePart part = new NamePart(server, database, schema, name, alias);
			this.AddPart(part);
			return part;
		}

		public NamePart AddFullQuoted(string server, string database, string schema, string name, string alias, bool quote)
		{
			NamePart part = new NamePart((quote && !string.IsNullOrEmpty(server) ? this.Quote(server) : server), (quote && !string.IsNullOrEmpty(database) ? this.Quote(database) : database), (quote && !string.IsNullOrEmpty(schema) ? this.Quote(schema) : schema), (quote ? this.Quote(name) : name), (quote && !string.IsNullOrEmpty(alias) ? this.Quote(alias) : alias));
			this.AddPart(part);
			return part;
		}

		public int AddPart(NamePart part)
		{
			return base.List.Add(part);
		}

		public void InsertPart(int index, NamePart part)
		{
			base.List.Insert(index, part);
		}

		public int IndexOfPart(NamePart part)
		{
			return base.List.IndexOf(part);
		}

		public bool ContainsPart(NamePart part)
		{
			return base.List.Contains(part);
		}

		/// <summary>
		/// Computes the span of parts[index] and appends it to ranges. last is the index of the
		/// final positioned part, or Count if there is none. Before last and with a successor, the
		/// span runs from this part's start to the next part's start; index 0 otherwise uses its
		/// own bounds; later parts run from the previous end to their own end. Example: with parts
		/// at 0–5 and 7–12, index 0 gives 0–7 and index 1 gives 5–12.
		/// </summary>
		internal static void ExtendSpan(IList parts, IList ranges, int index)
		{
			PositionedClause span = new PositionedClause();
			int last = parts.Count;
			for (int i = parts.Count - 1; i > -1; i--)
			{
				if (((PositionedClause)parts[i]).IsPositioned())
				{
					last = i;
					break;
				}
			}
			if (index < last && index + 1 < parts.Count)
			{
				span.StartIndex = ((PositionedClause)parts[index]).StartIndex;
				span.EndIndex = ((PositionedClause)parts[index + 1]).StartIndex;
			}
			else if (index <= 0)
			{
				span.StartIndex = ((PositionedClause)parts[index]).StartIndex;
				span.EndIndex = ((PositionedClause)parts[index]).EndIndex;
			}
			else
			{
				span.StartIndex = ((PositionedClause)parts[index - 1]).EndIndex;
				span.EndIndex = ((PositionedClause)parts[index]).EndIndex;
			}
			ranges.Add(span);
		}

		/// <summary>
		/// A part not in the list gives index -1, and RemoveAt then throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		public void RemovePart(NamePart part)
		{
			base.RemoveAt(this.IndexOfPart(part));
		}

		/// <summary>
		/// CollectionBase calls this before the item leaves the list, so Count still includes it
		/// and AppendSpan can read it at index; a Count of 1 means the last part is going, so
		/// bounds are invalidated.
		/// </summary>
		protected override void OnRemove(int index, object value)
		{
			if (base.Count == 1)
			{
				this.Metadata().Bounds().Invalidate();
			}
			this.Metadata().AppendSpan(index);
		}

		/// <summary>
		/// Removing one at a time routes every part through OnRemove, so each positioned part's
		/// span is recorded before the base class clears the now empty list.
		/// </summary>
		protected override void OnClear()
		{
			while (base.Count > 0)
			{
				base.RemoveAt(0);
			}
		}

		public void CopyPartsTo(NamePart[] array, int index)
		{
			base.List.CopyTo(array, index);
		}

		/// <summary>
		/// Writes straight to InnerList, so CollectionBase's OnValidate and OnInsert hooks do not
		/// run for these parts.
		/// </summary>
		internal void AddRangeParts(ICollection parts)
		{
			base.InnerList.AddRange(parts);
		}

		/// <summary>
		/// The value is wrapped without any escaping; with quotes [ and ], t becomes [t], and null
		/// gives just the two quotes.
		/// </summary>
		private string Quote(string value)
		{
			return this.quoteOptions.LeftQuote + value + this.quoteOptions.RightQuote;
		}

		internal PartList Metadata()
		{
			return this.metadata;
		}
	}
}
