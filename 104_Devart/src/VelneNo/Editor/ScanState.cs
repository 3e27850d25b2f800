/*
 * Mutable struct that bundles a token kind, offset range, node, text pieces, depth, syntax tree,
 * index, length and mode into one state record that can be cleared in place.
 */
using System;

namespace VelneNo.Editor
{
	internal struct ScanState
	{
		public TokenKind Kind;

		public int StartOffset;

		public int EndOffset;

		public EditorNode Node;

		public string Text;

		public string Label;

		public string Prefix;

		public int Depth;

		public VelneNo.Syntax.SyntaxNode Tree;

		public int Index;

		public int Length;

		public ScanMode Mode;

		/// <summary>
		/// Sets each integer field to -1 and each reference to null; Kind and Mode go back to their
		/// member a.
		/// </summary>
		public void Reset()
		{
			this.Kind = TokenKind.a;
			this.StartOffset = -1;
			this.EndOffset = -1;
			this.Node = null;
			this.Text = null;
			this.Label = null;
			this.Prefix = null;
			this.Depth = -1;
			this.Tree = null;
			this.Index = -1;
			this.Length = -1;
			this.Mode = ScanMode.a;
		}
	}
}
