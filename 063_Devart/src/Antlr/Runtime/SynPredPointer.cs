namespace Antlr.Runtime
{
	using System.Runtime.InteropServices;

	/** <summary>Encapsulate the ugly casting from Base recognizer to Debug</summary> */
	[ComVisible(true)]
	public delegate void SynPredPointer();
}
