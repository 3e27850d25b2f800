/*
 * A plain-text variant of the custom text source. NoHighLightCustomTextSource creates
 * NoHighlightCustomTextStrings, which loads text into the inner string list and fills its item
 * list with NoHighlightCustomStringItem objects that read each line from that list by index. The
 * items carry no styling or lexer state: style setters do nothing, style and state getters return
 * zero, and text data is a zeroed buffer. SetTextAndData brackets the load in updates of both the
 * source and the list, so one change notification covers the whole text.
 */
using System;
using VelneNo.Editor.TextSource;
using Devart.Shell.Common;

namespace Devart.Shell.LanguageService
{
    internal class NoHighlightCustomStringItem : VelneNo.Syntax.IStringItem
    {
        #region Fields

        private StringListEx source;
        /// <summary>
        /// Static, so one buffer is shared by every item of this type.
        /// </summary>
        private static short[] array;

        #endregion Fields

        #region Constructors

        public NoHighlightCustomStringItem(StringListEx source, int index)
        {
            this.source = source;
            Index = index;
        }

        #endregion Constructors

        #region Properties

        private int index;
        public int Index
        {
            get { return index; }
            internal set { this.index = value; }
        }

        #endregion Properties

        #region Public methods

        /// <summary>
        /// Both static helpers leave the buffer untouched, so instance style calls record nothing.
        /// </summary>
        public static void SetTextStyle(ref short[] textData, int start, int len, VelneNo.Syntax.TextStyle style)
        {
        }

        public static void ClearTextStyle(ref short[] textData, int start, int len, VelneNo.Syntax.TextStyle style)
        {
        }

        /// <summary>
        /// Returns an empty array for any input.
        /// </summary>
        public static string[] Split(string text)
        {
            return new string[0];
        }

        public virtual void SetTextStyle(int start, int len, VelneNo.Syntax.TextStyle style)
        {
            SetTextStyle(ref array, start, len, style);
        }

        public virtual void ClearTextStyle(int start, int len, VelneNo.Syntax.TextStyle style)
        {
            ClearTextStyle(ref array, start, len, style);
        }

        public virtual VelneNo.Syntax.TextStyle TextStyleAt(int pos)
        {
            return default(VelneNo.Syntax.TextStyle);
        }

        #endregion Public methods

        #region IStringItem Members

        public virtual string String
        {
            get { return source[Index]; }
            set
            {
                if (value != null)
                {
                    source[Index] = value;
                }
            }
        }

        #endregion IStringItem Members

        #region IStreamedTextStyles Members

        public short GetTextDataItem(int index)
        {
            return 0;
        }

        public int GetLength()
        {
            return array == null ? 0 : array.Length;
        }

        /// <summary>
        /// The shared buffer only grows, to the longest line requested so far, and is zeroed on
        /// every call. For example, a 5-character line grows it from 1 to 5; a later 3-character
        /// line gets the same 5-entry buffer, cleared. GetLength reports this buffer length, not
        /// the line length.
        /// </summary>
        public short[] GetTextData()
        {
            if (array == null)
            {
                array = new short[1];
            }
            if (array.Length < this.String.Length)
            {
                array = new short[this.String.Length];
            }
            Array.Clear(array, 0, array.Length);
            return array;
        }

        public void SetTextData(short[] array)
        {
        }

        #endregion IStreamedTextStyles Members

        #region IReferenceCounted Members

        /// <summary>
        /// State and lexer states always read 0, and the setters discard their values.
        /// </summary>
        public virtual VelneNo.Syntax.ItemState State
        {
            get { return 0; }
            set { }
        }

        #endregion IReferenceCounted Members

        #region ISyntaxState Members

        public virtual int LexState
        {
            get { return 0; }
            set { }
        }

        public virtual int PrevLexState
        {
            get { return 0; }
            set { }
        }

        #endregion
    }

    internal class NoHighLightCustomTextSource : CustomTextSource
    {
        public override ITextStrings CreateTextStrings(ITextSource source)
        {
            return new NoHighlightCustomTextStrings(source);
        }
    }

    internal class NoHighlightCustomTextStrings : CustomTextStrings
    {
        public NoHighlightCustomTextStrings(ITextSource textSource)
            : base(textSource)
        {
        }

        public override string Text
        {
            get
            {
                // Reads straight from the inner list; the setter goes through the base.
                return innerList.Text;
            }
            set
            {
                base.Text = value;
            }
        }

        public override void SetTextAndData(string text, string data /* not applicable here */)
        {
            if (this.Source != null)
            {
                // The source update begins before the list's and ends after it in the finally
                // block, so the nesting stays balanced even if loading throws.
                this.Source.BeginUpdate(UpdateReason.Text | UpdateReason.State);
            }

            this.BeginUpdate();

            try
            {
                SetText(text);

                if (this.Source != null)
                {
                    // After a full reload the caret goes to the start, and CountChanged is flagged
                    // because the number of lines may differ entirely.
                    this.Source.MoveTo(0, 0);
                    this.Source.State |= NotifyState.CountChanged;
                }

                // Marks every line, from 0 to the maximum, as changed.
                Changed(0, int.MaxValue);
            }
            finally
            {
                this.EndUpdate();
                if (this.Source != null)
                {
                    this.Source.EndUpdate();
                }
            }
        }

        private void SetText(string text)
        {
            // Null or empty text leaves the list cleared and loads nothing.
            if (string.IsNullOrEmpty(text))
            {
                this.Clear();
                return;
            }

            Clear();
            innerList.LoadStream(new System.IO.StringReader(text));

            list[0].String = innerList[0];
            for (int i = 1; i < innerList.Count; ++i)
            {
                list.Add(new NoHighlightCustomStringItem(innerList, i));
            }
        }
    }
}
