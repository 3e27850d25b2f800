/*
 * Passes a ContextProcessData to context detectors. Helper, EntireContext, Position and CutOffset
 * read from that wrapped object, and CutOffset also writes to it. State, ContinueDetection and
 * TokenAfterEnd are plain fields kept on this object.
 */
using System.Drawing;
using Devart.SytaTor.LanguageService.Lexer;
using System.Runtime.CompilerServices;

namespace Devart.SytaTor.ZalbeLia
{
    /// <summary>
    /// Context data used in context detectors
    /// </summary>
    public class SyntaxContextData
    {
        ContextProcessData data;
        [MethodImpl(MethodImplOptions.NoInlining)]
        public SyntaxContextData(ContextProcessData data)
        {
            this.data = data;
        }

        public IContextHelper Helper
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return data.Helper; }
        }

        public EntireContext EntireContext
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return data.Context; }
        }

        public IContextDetectorState State;

        /// <summary>
        /// Defaults to true.
        /// </summary>
        public bool ContinueDetection = true;

        public IToken TokenAfterEnd;

        public Point Position
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return data.RelativePosition; }
        }

        public Point CutOffset
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return data.CutOffset; }
            // Writes into the wrapped data rather than into a field of this object.
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { data.CutOffset = value; }
        }
    }
}
