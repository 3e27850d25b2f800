/*
 * Records a character and its index and sets at most one flag, checked in this order: underscore,
 * space, the caller's mark, then XjS.EQA.
 */
namespace yj
{
	internal class Fj8
	{
		public int nWo;

		public bool SWl;

		public bool yW9;

		public bool hWD;

		public bool wWT;

		public char FW1;

		public Fj8(char symbol, int index, bool isMarked)
		{
			nWo = index;
			FW1 = symbol;
			if (symbol == '_')
			{
				SWl = true;
			}
			else if (symbol == ' ')
			{
				yW9 = true;
			}
			else if (isMarked)
			{
				hWD = true;
			}
			else if (XjS.EQA(symbol))
			{
				wWT = true;
			}
		}

		/// <summary>
		/// True when any flag is set, or when the character is at index 0 even with no flag set.
		/// </summary>
		public bool KB6()
		{
			if (!SWl && !yW9 && !hWD && !wWT)
			{
				return nWo == 0;
			}
			return true;
		}
	}
}
