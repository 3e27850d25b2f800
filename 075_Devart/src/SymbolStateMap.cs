using System;
using Devart.Shell;

// Contains the line compare results.
internal sealed class SymbolStateMap : IDisposable
{
	private static ComparisonState[] emptyArray = new ComparisonState[0];
	private int startLineIndex;
	private int cacheSize;
	private ComparisonState[][] states;

	// Initializes a new instance of an line compare results.
	public SymbolStateMap(int startLine, int linesCount)
	{
		if (linesCount < 0)
			throw new ArgumentException("The text length cannot be less than zero.", "linesCount");
		this.startLineIndex = startLine;
		// Allocates capacity only; cacheSize counts the lines actually filled.
		this.states = new ComparisonState[linesCount][];
	}

	// Applies a line interval edit to an line compare results.
	public void ApplyEdit(int startLineIndex, int lineCount)
	{
		// Converts the absolute line to an offset within this map before shifting the arrays.
		startLineIndex -= this.startLineIndex;
		int index;
		ComparisonState[] array;
		// The line count grows only when the shift succeeds; lineCount may come back negative for
		// a removal.
		if (ArrayShifter.Modify(this.cacheSize, false, ref this.states, ref startLineIndex, ref lineCount, out index, out array))
			this.cacheSize += lineCount;
	}

	// Shifts the start line of an line compare results.
	public void AdvanceOffset(int startLineIndex)
	{
		// Adds a delta to the start line, it does not set it.
		this.startLineIndex += startLineIndex;
	}

	/// <summary>
	/// <see cref="IDisposable.Dispose"/>
	/// </summary>
	public void Dispose()
	{
		startLineIndex = 0;
		cacheSize = 0;
		states = null;
	}

	// Add a line of unchanged symbols to end of an line compare results.
	public void AppendUnchanged(int lineCount)
	{
		this.AppendLine(lineCount, (ComparisonState)ComparisonState.Unchanged);
	}

	// Add empty lines to end of an line compare results.
	public void AppendEmptyLines(int lineCount)
	{
		if (lineCount < 0)
			throw new ArgumentException("The line count cannot be less zero.", "lineCount");
		// Grows to exactly the required size so the loop below never writes past the end.
		if (this.cacheSize + lineCount >= this.states.Length)
			Array.Resize<ComparisonState[]>(ref this.states, this.cacheSize + lineCount);
		while (lineCount > 0)
		{
			// Lines are filled with a shared empty marker that reads as Changed, not with null.
			this.states[this.cacheSize] = emptyArray;
			this.cacheSize++;
			lineCount--;
		}
	}

	// Add an other line compare results to end of an line compare results.
	public void AppendMap(SymbolStateMap other)
	{
		// Copies line arrays by reference, so both maps share them afterwards.
		if (this.cacheSize + other.cacheSize >= this.states.Length)
			Array.Resize<ComparisonState[]>(ref this.states, this.cacheSize + other.cacheSize);
		for (int i = 0; i < other.cacheSize; i++)
		{
			this.states[this.cacheSize] = other.states[i];
			this.cacheSize++;
		}
	}

	// Add state to end of an line compare results.
	public void AppendLine(int symbolCount, ComparisonState state)
	{
		if (symbolCount < 0)
			throw new ArgumentException("The text length cannot be less zero.", "length");
		// Grows in steps of 16 lines when full.
		if (this.cacheSize == this.states.Length)
			Array.Resize<ComparisonState[]>(ref this.states, this.cacheSize + 16);
		ComparisonState[] states = new ComparisonState[symbolCount];
		for (int i = 0; i < states.Length; i++)
		{
			states[i] = state;
		}
		this.states[this.cacheSize] = states;
		this.cacheSize++;
	}

	// Gets a state of specefied symbol.
	public ComparisonState GetState(int lineIndex, int symbolIndex)
	{
		// Outside the map, or past a line's length, the result is 0.
		lineIndex -= this.startLineIndex;
		if (symbolIndex >= 0 && lineIndex >= 0 && lineIndex < this.cacheSize)
		{
			var current = this.states[lineIndex];
			// A reference check against the shared marker: any symbol of an empty line reports
			// Changed.
			if (current == emptyArray)
				return ComparisonState.Changed;
			if (current != null)
			{
				if(symbolIndex < current.Length)
					return current[symbolIndex];
			}
		}
		return 0;
	}

	// Sets a state of specefied symbol.
	public void SetState(int lineIndex, int symbolIndex, ComparisonState state)
	{
		lineIndex -= this.startLineIndex;
		if (symbolIndex >= 0 && lineIndex >= 0 && lineIndex < this.cacheSize)
		{
			var current = this.states[lineIndex];
			if (current != null)
			{
				// Writes past the line's length are ignored; for an empty-marker line this always
				// happens.
				if(symbolIndex < current.Length)
					current[symbolIndex] = state;
			}
		}
	}

	/// <summary>
	/// Gets a symbol count of line by specified index.
	/// </summary>
	/// <param name="lineIndex">Line index that is required to get a state.</param>
	/// <returns>Line symbol count by specified index.</returns>
	public int GetLineLength(int lineIndex)
	{
		lineIndex -= this.startLineIndex;
		if (lineIndex >= 0 && lineIndex < this.cacheSize)
		{
			var line = this.states[lineIndex];
			if (line != null)
				return line.Length;
		}
		// Returns -1 for lines outside the map or not yet filled.
		return -1;
	}
}
