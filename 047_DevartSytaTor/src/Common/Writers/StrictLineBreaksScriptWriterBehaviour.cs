/*
 * Passes a char block through CanWrite one char at a time, so line breaks are capped exactly as in
 * single-char writes. The kept chars are written as contiguous runs, in order. The first run is
 * held in the whitespace fields; the array of start/length pairs is created only when a second run
 * closes.
 */
using System.IO;

namespace Devart.SytaTor.Common.Writers
{
	public class StrictLineBreaksScriptWriterBehaviour : OptimizedLineBreaksScriptWriterBehaviour
	{
		public StrictLineBreaksScriptWriterBehaviour(TextWriter writer) : base(writer)
		{
		}

		public override void Write(char[] buffer, int index, int count)
		{
			var seqCount = 0;
			var seqStart = -1;
			var seqLen = 0;
			var whitespaceStart = -1;
			var whitespaceLen = 0;

			int[,] charsToWrite = null;


			for (int i = 0; i < count; i++)
			{

				// CanWrite also updates lineBreaksCount, so each char is tested exactly once and
				// in order.
				if (CanWrite(buffer[index + i]))
				{
					seqLen++;
					if (seqStart < 0)
						seqStart = index + i;
				}
				else
				{
					if (seqLen > 0)
					{
						if (charsToWrite == null)
						{
							if (whitespaceLen > 0)
							{
								// Room for (count+1)/2 runs, the most there can be since each kept
								// run is separated from the next by at least one dropped char.
								charsToWrite = new int[(count + 1)/2, 2];
								charsToWrite[seqCount, 0] = whitespaceStart;
								charsToWrite[seqCount, 1] = whitespaceLen;
								seqCount++;
							}
							else
							{
								whitespaceStart = seqStart;
								whitespaceLen = seqLen;
								seqStart = -1;
								seqLen = 0;
								continue;
							}
						}
						charsToWrite[seqCount, 0] = seqStart;
						charsToWrite[seqCount, 1] = seqLen;
						seqCount++;
						seqStart = -1;
						seqLen = 0;
					}

				}
				
			}

			if (seqLen > 0)
			{
				
				if (charsToWrite == null)
				{
					// Example: with lineBreaksCount 0, "a\n\n\nb" keeps "a\n\n" as the held run
					// and drops the third '\n'. It then writes "a\n\n" followed by "b".
					if (whitespaceLen > 0)
					{
						Output.Write(buffer, whitespaceStart, whitespaceLen);
						Output.Write(buffer, seqStart, seqLen);
						return;
					}

					Output.Write(buffer, seqStart, seqLen);
					return;
				}

				charsToWrite[seqCount, 0] = seqStart;
				charsToWrite[seqCount, 1] = seqLen;
				seqCount++;
			}

			// Reached only when no array was built, so at most the held run is left to write.
			if (seqCount == 0)
			{
				if (whitespaceLen > 0)
					Output.Write(buffer, whitespaceStart, whitespaceLen);
				if (seqLen > 0)
					Output.Write(buffer, seqStart, seqLen);
			}
			else
			{
				for (int i = 0; i < seqCount; i++)
				{
					Output.Write(buffer, charsToWrite[i, 0], charsToWrite[i, 1]);
				}
			}

		}
	}
}
