/*
 * Wraps a TextWriter over either a StringBuilder or a Stream, so the DML generators can write SQL
 * to either target and can optionally break long value lists onto new lines. When
 * AutoValuesNewLine is on, BeginFormatValues opens a run with a character budget and each value is
 * buffered between BeginFormatValue and EndFormatValue. EndFormatValue starts a new line before
 * any value that would exceed the remaining budget. With AutoValuesNewLine off, every Begin and
 * End call does nothing and writes go straight to the writer. A target must be set by an
 * Initialize overload or the StringBuilder constructor before anything is written.
 */
using System;
using System.Text;
using System.IO;
using System.Globalization;

namespace Devart.SytaTor
{
    public class OutputProvider
    {
        #region Declaration

        private TextWriter provider;
        private StringBuilder builder;
        private Stream stream;
        /// <summary>
        /// initCapacity is both the per-line character budget for a values run and the starting
        /// size of the value buffer.
        /// </summary>
        private static int initCapacity = 4096;
        private static int remainCapacity = 2048;

        #endregion
        #region Construction

        public OutputProvider()
        {
        }

        public OutputProvider(StringBuilder stringBuilder)
        {
            Initialize(stringBuilder);
        }

        #endregion
        #region Properties

        /// <summary>
        /// In stream mode this reads Stream.Length, so the stream must report a length; only a
        /// builder target can be truncated by setting it.
        /// </summary>
        public long Length
        {
            get 
            {
                if (builder != null)
                    return builder.Length;
                return stream.Length;
            }
            set
            {
                if (builder != null)
                    builder.Length = (int)value;
                else
                    throw new ArgumentException("Cannot set length to stream.");
            }
        }

        /// <summary>
        /// valuesLength is -1 outside a values run and non-negative inside one; remainLength is the
        /// number of characters still allowed on the current line.
        /// </summary>
        private long valuesLength = -1;
        private int remainLength = -1;
        private int activeScope;
        private StringBuilder valuesBuilder;

        public StringBuilder StringBuilder
        {
            get 
            {
                if (activeScope > 0)
                    return valuesBuilder;
                return builder;
            }
        }


        public long RemainValuesLength
        {
            get 
            {
                if (valuesLength >= 0)
                    return remainLength; 
                return -1; 
            }
        }

        private bool autoValuesNewLine;
        public bool AutoValuesNewLine
        {
            get { return autoValuesNewLine; }
            set { autoValuesNewLine = value; }
        }

        #endregion
        #region Write To Output
        
        public void Write(string format, object arg0)
        {
            string str = string.Format(CultureInfo.InvariantCulture, format, arg0);
            Write(str);
        }

        public void Write(string format, params object[] args)
        {
            string str = string.Format(CultureInfo.InvariantCulture, format, args);
            Write(str);
        }

        /// <summary>
        /// Inside a value scope, text is held in the value buffer until EndFormatValue decides on a
        /// line break; WriteLine below bypasses that buffer.
        /// </summary>
        public void Write(string str)
        {
            if (activeScope > 0)
            {
                valuesBuilder.Append(str);
                return;
            }
            provider.Write(str);
        }

        public void WriteLine()
        {
            provider.WriteLine();
        }
        
        #endregion
        #region Initialize

        public void Initialize()
        {
            if (builder == null)
                builder = new StringBuilder(remainCapacity);
            else
                builder.Length = 0;
            provider = new StringWriter(builder);
        }

        public void Initialize(StringBuilder builder)
        {
            if (builder != null)
            {
                this.provider = new StringWriter(builder);
                this.builder = builder;
            }
        }

        /// <summary>
        /// AutoFlush pushes every write into the stream at once, which keeps Stream.Length current
        /// for Length and for the wrap budget. A null stream is ignored, as is a null builder in
        /// the overload above.
        /// </summary>
        public void Initialize(Stream stream)
        {
            if (stream != null)
            {
                this.stream = stream;
                this.provider = new StreamWriter(stream);
                ((StreamWriter)this.provider).AutoFlush = true;
            }
        }

        #endregion
        #region Values

        public void BeginFormatValues()
        {
            if (!AutoValuesNewLine) return;
            valuesLength = 0;
            // The budget counts text already written, so a 30-character statement prefix leaves
            // 4066 characters for values on the first line.
            remainLength = initCapacity - (int)Length;
            if (remainLength < 0)
                remainLength = 0;
        }

        public void EndFormatValues()
        {
            if (!AutoValuesNewLine) return;
            valuesLength = -1;
            remainLength = -1;
        }

        public void BeginFormatValue()
        {
            if (!AutoValuesNewLine) return;
            activeScope++;
            if (valuesBuilder == null)
                valuesBuilder = new StringBuilder(initCapacity);
            valuesBuilder.Length = 0;
        }

        public void EndFormatValue()
        {
            if (!AutoValuesNewLine) return;
            // The scope is closed before Write, so the buffered value goes to the real writer
            // rather than back into the buffer.
            activeScope--;
            string valueStr = valuesBuilder.ToString();

            if (autoValuesNewLine && valuesLength >= 0)
                AddValueToBuffer(valueStr);

            Write(valueStr);
            valuesBuilder.Length = 0;
        }

        private void AddValueToBuffer(string value)
        {
            // If the value does not fit, one trailing space left by a preceding ", " is trimmed so
            // the line ends with a comma, a new line begins, and the budget resets to the full
            // 4096. Each value then costs its length plus 2 for the separator: with 10 characters
            // left, a 12-character value wraps and leaves 4082.
            if (RemainValuesLength < value.Length)
            {
                if ((builder != null) && (builder.Length > 2) &&
                    (builder[builder.Length - 1] == ' '))
                    builder.Length -= 1;
                WriteLine();
                valuesLength = (builder != null) ? builder.Length : 0;
                remainLength = initCapacity;
            }
            remainLength -= value.Length;
            remainLength -= 2;
            if (remainLength < 0)
                remainLength = 0;
        }

        #endregion
        
        public override string ToString()
        {
            if (builder != null)
                return builder.ToString();
            return string.Empty;
        }
    }
}
