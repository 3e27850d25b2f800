namespace VelneNo.Editor
{
	/// <summary>
	/// Pairs a display name with an index. ToString returns the name so list controls show it.
	/// </summary>
	internal class NamedIndex
	{
		public string Name;
		
		public int Index;
		
		public NamedIndex(string A_0, int A_1)
		{
			this.Name = A_0;
			this.Index = A_1;
		}
		
		public override string ToString()
		{
			return Name;
		}
	}
}
