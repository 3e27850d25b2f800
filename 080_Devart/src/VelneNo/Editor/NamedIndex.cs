/*
 * Pairs a name with an integer index; ToString shows only the name.
 */
namespace VelneNo.Editor
{
	internal class NamedIndex
	{
		public string Name;
		
		public int Index;
		
		public NamedIndex(string name, int index)
		{
			this.Name = name;
			this.Index = index;
		}
		
		public override string ToString()
		{
			return Name;
		}
	}
}
