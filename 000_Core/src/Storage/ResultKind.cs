namespace Storage
{
	/// <summary>
	/// The kind of a licence record (field 0): limited in time, or without end for one user or a site.
	/// </summary>
	internal enum ResultKind : byte
	{
		TimeLimited,
		Perpetual,
		Site
	}
}
