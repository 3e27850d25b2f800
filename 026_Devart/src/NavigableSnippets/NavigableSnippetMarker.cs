/*
 * Inline highlight marker for one snippet macro range, painted with the given background color. A
 * dashed black border is configured but turned off. The marker keeps two-way links with dependent
 * markers: adding one records it here and sets this marker as its owner, and removing one clears
 * that owner again.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Drawing;
using Devart.SytaTor;
using Devart.Shell;
using Devart.SytaTor.ZalbeLia;
using Devart.SytaTor.DeclarationRepository;
using SnippetMarkers;

namespace NavigableSnippets
{
	internal class NavigableSnippetMarker : HighlightTextMarkerBase
	{
		private SnippetMacros macros;
		private List<DependentSnippetMarker> linkedCaretMarkers;
		private static readonly Color borderColor = Color.Black;

		#region .ctor

		[MethodImpl(MethodImplOptions.NoInlining)]
public NavigableSnippetMarker(SnippetMacros id, TextSpan range, Color backColor) :
			base("NavigableSnippetMarker", range)
		{
			this.macros = id;
			this.Type = HighlightMarkerType.Inline;
			this.DrawBackground = true;
			this.DrawBorder = false;
			this.BackColor = backColor;
			this.BorderColor = borderColor;
			this.BorderStyle = DashStyle.Dash;
			this.RemovalPriority = 200;
		}

		#endregion

		#region Properties

		[MethodImpl(MethodImplOptions.NoInlining)]
public SnippetMacros GetMacros()
		{ return this.macros; }

		[MethodImpl(MethodImplOptions.NoInlining)]
public List<DependentSnippetMarker> GetLinkedMarkers()
		{ return linkedCaretMarkers; }

		#endregion

		#region Linked macros methods

		[MethodImpl(MethodImplOptions.NoInlining)]
public void AddOwner(DependentSnippetMarker linkedMarker)
		{
			// The list is created lazily, so GetLinkedMarkers returns null until the first
			// AddOwner call.
			if (linkedCaretMarkers == null)
				linkedCaretMarkers = new List<DependentSnippetMarker>();

			linkedCaretMarkers.Add(linkedMarker);
			linkedMarker.SetOwner(this);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
public void RemoveOwner(DependentSnippetMarker mainMarker)
		{
			// When nothing has ever been added the call does nothing, and the passed marker's
			// owner is left unchanged.
			if (linkedCaretMarkers != null)
			{
				linkedCaretMarkers.Remove(mainMarker);
				// The owner is cleared even when the marker was not in the list.
				mainMarker.SetOwner(null);
			}
		}

		#endregion
	}
}
