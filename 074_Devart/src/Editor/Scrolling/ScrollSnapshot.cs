/*
 * Captures one scroll axis of an ITextEditor, along with the caret coordinate on that axis, so
 * that two captures can be compared field by field. The public constructor fills the range, page
 * size and position from GetScrollInfo. Empty holds all zeros, and IsEmpty tests against it.
 */
using System;
using Devart.Shell;

namespace Editor.Scrolling
{
    struct ScrollSnapshot : IEquatable<ScrollSnapshot>
    {
        public readonly int Minimum;
        public readonly int Maximum;
        public readonly int PageSize;
        public readonly int Position;
        public readonly int CaretCoordinate;

        public ScrollSnapshot(ITextEditor editor, bool vertical)
        {
            editor.GetScrollInfo(vertical, out Minimum, out Maximum, out PageSize, out Position);
            CaretCoordinate = vertical ? editor.CaretPosition.Y : editor.CaretPosition.X;
        }

        private ScrollSnapshot(bool unused)
        {
            Minimum = Maximum = PageSize = Position = CaretCoordinate = 0;
        }

        public static ScrollSnapshot Empty = new ScrollSnapshot(false);

        /// <summary>
        /// A captured snapshot whose five fields all happen to be zero also counts as empty.
        /// </summary>
        public bool IsEmpty()
        {
            return Equals(Empty);
        }

        public bool Equals(ScrollSnapshot other)
        {
            return PageSize == other.PageSize &&
                CaretCoordinate == other.CaretCoordinate &&
                Minimum == other.Minimum &&
                Maximum == other.Maximum &&
                Position == other.Position;
        }
    }
}
