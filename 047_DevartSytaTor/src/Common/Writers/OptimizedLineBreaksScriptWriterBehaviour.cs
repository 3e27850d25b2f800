/*
 * Base for behaviours that cap consecutive line breaks at two. CanWrite counts each accepted '\n',
 * rejects both '\n' and '\r' once the cap is reached, and resets the count on any other char.
 */
using System.IO;

namespace Devart.SytaTor.Common.Writers
{
	public abstract class OptimizedLineBreaksScriptWriterBehaviour : ScriptWriterBehaviour
	{
		protected const int MaxLineBreaksCount = 2;

		/// <summary>
		/// Starts at the cap, so line breaks written before any text are dropped.
		/// </summary>
		protected int lineBreaksCount = MaxLineBreaksCount;

		protected OptimizedLineBreaksScriptWriterBehaviour(TextWriter writer)
			: base(writer)
		{
		}

		public override void Write(char value)
		{
			if (CanWrite(value))
				Output.Write(value);
		}

		public override void WriteLine()
		{
			if (CanWrite('\n'))
				Output.WriteLine();
		}

		protected virtual bool CanWrite(char value)
		{
			if(value=='\r')
			{
				return lineBreaksCount < MaxLineBreaksCount;
			}
			if (value== '\n')
			{
				if (lineBreaksCount < MaxLineBreaksCount)
					lineBreaksCount++;
				else
					return false;
			}
			else
			{
				lineBreaksCount = 0;
			}
			return true;
		}
	}
}
