/*
 * Stores a comparison state for every character of a run of lines, one array per line. Lines are
 * addressed by absolute line number minus firstLine, so Shift can move the whole run without
 * copying. Lines are appended with AddLine, AddIdenticalLine, AddEmptyLines or Append, and count
 * rather than the array length marks how many are in use.
 */
using System;
using Devart.Shell;

namespace Devart.SytaTor.TextComparer.Internal;

internal sealed class LineData : IDisposable
{
	/// <summary>
	/// The constructor only reserves linesCount slots; count starts at zero.
	/// </summary>
	public LineData(int firstLine, int linesCount)
	{
		if (linesCount < 0)
		{
			throw new ArgumentException("The text length cannot be less than zero.", "linesCount");
		}
		this.firstLine = firstLine;
		lines = new ComparisonState[linesCount][];
	}

	public void InsertLines(int line, int lineCount)
	{
		line -= firstLine;
		// Count grows only when ArrayUtils.TryInsert reports success.
		if (ArrayUtils.TryInsert(count, false, ref lines, ref line, ref lineCount, out _, out _))
		{
			count += lineCount;
		}
	}

	public void Shift(int delta)
	{
		firstLine += delta;
	}

	public void Dispose()
	{
		firstLine = 0;
		count = 0;
		lines = null;
	}

	public void AddIdenticalLine(int length)
	{
		AddLine(length, ComparisonState.Identical);
	}

	public void AddEmptyLines(int lineCount)
	{
		if (lineCount < 0)
		{
			throw new ArgumentException("The line count cannot be less zero.", "lineCount");
		}
		if (count + lineCount >= lines.Length)
		{
			Array.Resize(ref lines, count + lineCount);
		}
		for (int i = 0; i < lineCount; i++)
		{
			// Every empty line shares the EmptyLine array, which GetState recognises by reference.
			lines[count] = EmptyLine;
			count++;
		}
	}

	public void Append(LineData other)
	{
		if (count + other.count >= lines.Length)
		{
			Array.Resize(ref lines, count + other.count);
		}
		for (int i = 0; i < other.count; i++)
		{
			lines[count] = other.lines[i];
			count++;
		}
	}

	public void AddLine(int length, ComparisonState state)
	{
		if (length < 0)
		{
			throw new ArgumentException("The text length cannot be less zero.", "length");
		}
		if (count == lines.Length)
		{
			// When the array is full, capacity grows by sixteen slots at a time.
			Array.Resize(ref lines, count + 16);
		}
		ComparisonState[] states = new ComparisonState[length];
		for (int i = 0; i < states.Length; i++)
		{
			states[i] = state;
		}
		lines[count] = states;
		count++;
	}

	public ComparisonState GetState(int line, int position)
	{
		line -= firstLine;
		if (position >= 0 && line >= 0 && line < count)
		{
			ComparisonState[] states = lines[line];
			// An empty line reads as Modified at any non-negative position. Lines or columns out
			// of range, and null entries, read as Null.
			if (states == EmptyLine)
			{
				return ComparisonState.Modified;
			}
			if (states != null && position < states.Length)
			{
				return states[position];
			}
		}
		return ComparisonState.Null;
	}

	public void SetState(int line, int position, ComparisonState state)
	{
		line -= firstLine;
		if (position >= 0 && line >= 0 && line < count)
		{
			ComparisonState[] states = lines[line];
			if (states != null && position < states.Length)
			{
				states[position] = state;
			}
		}
	}

	public int GetLineLength(int line)
	{
		line -= firstLine;
		if (line >= 0 && line < count)
		{
			ComparisonState[] states = lines[line];
			if (states != null)
			{
				return states.Length;
			}
		}
		// Returns 0 for an empty line and -1 for a line outside the stored run.
		return -1;
	}

	private static ComparisonState[] EmptyLine = new ComparisonState[0];

	private int firstLine;

	private int count;

	private ComparisonState[][] lines;
}
