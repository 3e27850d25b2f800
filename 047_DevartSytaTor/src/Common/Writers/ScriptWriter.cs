/*
 * A TextWriter that routes each char, line break and char block through a ScriptWriterBehaviour,
 * which decides what reaches its Output. Encoding, format provider, NewLine and Flush go straight
 * to that Output. The constructor taking a TextWriter wraps it in DefaultScriptWriterBehaviour.
 */
using System;
using System.IO;
using System.Text;

namespace Devart.SytaTor.Common.Writers
{
	public sealed class ScriptWriter : TextWriter
	{
		 private	readonly ScriptWriterBehaviour _behaviour;

		 public ScriptWriter(TextWriter textWriter)
		{
			 _behaviour = new DefaultScriptWriterBehaviour(textWriter);
		}

		 public ScriptWriter(ScriptWriterBehaviour behaviour)
		 {
			 _behaviour = behaviour.ArgumentNotNull("behaviour");
		 }

		public override Encoding Encoding
		{
			get { return _behaviour.Output.Encoding; }
		}

		public override IFormatProvider FormatProvider
		{
			get
			{
				return _behaviour.Output.FormatProvider;
			}
		}

		public override string NewLine
		{
			get
			{
				return _behaviour.Output.NewLine;
			}
			set
			{
				_behaviour.Output.NewLine = value;
			}
		}

		public override void Flush()
		{
			_behaviour.Output.Flush();
		}

		public override void Write(char value)
		{
			_behaviour.Write(value);
		}

		public override void WriteLine()
		{
			_behaviour.WriteLine();
		}

		public override void WriteLine(string value)
		{
			// The line break goes through the behaviour's WriteLine, so the behaviour can drop it
			// like any other break.
			Write(value);
			WriteLine();
		}

		public override void Write(char[] buffer, int index, int count)
		{
			buffer.ArgumentNotNull("buffer");

			if (index < 0)
				throw new ArgumentOutOfRangeException("index");

			if (count < 0)
				throw new ArgumentOutOfRangeException("count");

			if ((buffer.Length - index) < count)
				throw new ArgumentException("Invalid offset length");

			// Empty blocks stop here, so behaviours never receive a count of 0.
			if (buffer.Length == 0 || count == 0)
				return;

			_behaviour.Write(buffer, index, count);

		}




	}
}
