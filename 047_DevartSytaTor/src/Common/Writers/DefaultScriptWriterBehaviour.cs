/*
 * Writes char blocks without letting more than MaxLineBreaksCount line breaks run together, even
 * across calls, by sharing lineBreaksCount with the base class. A block holding only line breaks
 * is dropped once the cap is reached. Otherwise its leading breaks are cut to what the running
 * count allows. A block with text also resets the count and keeps at most the cap of trailing
 * breaks.
 */
using System;
using System.IO;

namespace Devart.SytaTor.Common.Writers
{
	public class DefaultScriptWriterBehaviour:OptimizedLineBreaksScriptWriterBehaviour
	{
		public DefaultScriptWriterBehaviour(TextWriter writer):base(writer)
		{
		}

		public override void Write(char[] buffer, int index, int count)
		{
			
			var firstCharIndex = GetFirstNotWhitespaceOrCarriageReturnIndex(buffer, index, count);
			var lastCharIndex = index + count - 1;
			var wsMode = firstCharIndex > lastCharIndex;

			if (wsMode && lineBreaksCount == MaxLineBreaksCount)
				return;

			// Example: with lineBreaksCount 0 and "\r\n\r\n\r\nX" at index 0, the walk back meets
			// a third '\n' at 1, steps forward to 2, and writes "\r\n\r\nX".
			firstCharIndex = FixOutputStartIndex(buffer, firstCharIndex, index);

			
			var outputEndIndex = lastCharIndex;
			
			if (!wsMode)
			{
				lineBreaksCount = 0;
				
				outputEndIndex = GetLastNotWhitespaceOrCarriageReturnIndex(buffer, index, count);

				if(outputEndIndex<lastCharIndex)
					outputEndIndex = FixOutputEndIndex(buffer, outputEndIndex, lastCharIndex);
			}

			Output.Write(buffer, firstCharIndex, outputEndIndex - firstCharIndex + 1);
		}

		private int GetFirstNotWhitespaceOrCarriageReturnIndex(char[] chars, int index, int count)
		{
			var i = 0;
			for(; i<count && IsWhitespaceOrCarriageReturn(chars[index+i]); i++)
			{
			}
			return index + i;
		}

		private int FixOutputStartIndex(char[] buffer, int firstCharIndex, int shift)
		{
			while(firstCharIndex > shift && lineBreaksCount <= MaxLineBreaksCount)
			{
				firstCharIndex--;
				if (buffer[firstCharIndex] == '\n')
					lineBreaksCount++;
			}
			if(lineBreaksCount>MaxLineBreaksCount)
			{
				firstCharIndex++;
				lineBreaksCount--;
			}
			return firstCharIndex;
		}

		private int GetLastNotWhitespaceOrCarriageReturnIndex(char[] buffer, int index, int count)
		{
			for (int i = count - 1; i > -1 ; i--)
			{
				if (!IsWhitespaceOrCarriageReturn(buffer[index + i]))
					return index + i;
			}
			throw new InvalidOperationException();
		}

		private int FixOutputEndIndex(char[] buffer, int outputEndIndex, int maxIndex)
		{
			while (lineBreaksCount < MaxLineBreaksCount && outputEndIndex < maxIndex)
			{
				outputEndIndex ++;
				if (buffer[outputEndIndex] == '\n')
					lineBreaksCount++;
			}
			return outputEndIndex;
		}


		static bool IsWhitespaceOrCarriageReturn(char c)
		{
			// Only '\n' and '\r' count here; spaces and tabs are written as text.
			return c == '\n' || c == '\r';
		}

	
	}
}
