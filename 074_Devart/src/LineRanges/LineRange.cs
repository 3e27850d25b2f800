namespace LineRanges
{
	internal struct LineRange
	{
		/// <summary>
		/// Whether End is inclusive is decided by the code that uses this type.
		/// </summary>
		public int Start;
		public int End;
	}
}
