/*
 * Link shape whose hint text is supplied by HintRequested subscribers and kept in a private field
 * until it is cleared.
 */
using System;
using Devart.Diagram;
using lHrxEG2wEMVCKRoAiTJ;
using System.Runtime.CompilerServices;

namespace LinkShapes
{
	internal class HintedLinkShape : LinkShape, IShape, ITreeItem<IShape>
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public HintedLinkShape(ViewService e, Controller f)
			: base(e, f)
		{
		}

		public event EventHandler<HintEventArgs> HintRequested;

        string IShape.HintText
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Null means not yet fetched; the handler runs once and its result is cached. With
                // no subscriber no hint is returned.
                if (this.hintText == null)
                {
                    HintEventArgs hintEventArgs = new HintEventArgs();
                    this.HintRequested?.Invoke(this, hintEventArgs);
                    // If no handler sets Hint and it stays null, the field stays null, and the
                    // event is raised again on the next read.
                    this.hintText = hintEventArgs.Hint;
                }
                return this.hintText;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Only null is accepted, so the setter can only clear the cached hint, which
                // forces a fresh request on the next read; any other value throws.
                if (value != null)
                {
                    throw new ArgumentException();
                }
                this.hintText = value;
            }
        }

        private string hintText;
	}
}
