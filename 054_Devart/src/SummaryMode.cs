/// <summary>
/// Four modes numbered 0 to 3; a default value is First.
/// </summary>
internal enum SummaryMode {
	First = 0,
	Second = 1,
	Third = 2,
	Fourth = 3
}
