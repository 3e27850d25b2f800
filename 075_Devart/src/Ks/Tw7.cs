using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Diagnostics.CodeAnalysis;
using System.Security.Permissions;
using System.Windows.Forms;
using Devart.Shell;
using Devart.Shell.TextCompare;
using Devart.Shell.Compare;
using Microsoft.VisualStudio.PlatformUI;
using Devart.Shell.Utils;
using Devart.XEditors;
using Devart.XEditors.Operations;

namespace Ks {
	/// <summary>
	/// Подсчитывает изменения на кижней строке MyersDiff 
	/// </summary>
	internal sealed partial class WsL: Fg<WsL.fsN> {

		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		internal unsafe partial struct fsN {
			public int mW5;
			public int CWM;
			public int hWN;
			public int iWJ;
			public int jWO;
			public fixed int CWe[8];
			
			public override int GetHashCode() {
				return this.mW5;
			}
		}

		private readonly int minimalFlag;
		/// <summary>
		/// Stored as 0 or 1 because it is passed as an int to the native row routine.
		/// </summary>
		private WsL(bool fMinimal) { this.minimalFlag = fMinimal ? 1 : 0; }
		public static readonly WsL huL = new WsL(false);
		public static readonly WsL kuS = new WsL(true);
		
		public Devart.Shell.ComparisonState[] Juh(List<LexemsString> lnsLeft, List<LexemsString> lnsRight) {
			var rgLeft = new fsN[lnsLeft.Count];
			var rgRight = new fsN[lnsRight.Count];
			int i = 0;
			// Each array slot is filled in place by BWd from the matching line.
			foreach (var lex in lnsLeft) rgLeft[i++].BWd(lex);
			i = 0;
			foreach (var lex in lnsRight) rgRight[i++].BWd(lex);
			return Xus(rgLeft, rgRight);
		}

		protected override bool Equals(fsN a, fsN b) {
			// Only mW5 is compared, the same field GetHashCode returns, so items that differ only
			// in other fields count as equal.
			return a.mW5 == b.mW5;
		}

		protected override uint UHI(fsN a) {
			// Weight of an item in the row prefix; hWN is scaled by 8. An hWN of 2 gives 16.
			return (uint)(a.hWN * 8);
		}

		// собственно алгоритм Myer
		protected override unsafe void GHa(fsN[]/*!*/ rgLeft, fsN[]/*!*/ rgRight, uint[]/*!*/ rgBuf0, uint[]/*!*/ rgBuf1, byte[][]/*!*/ rgHist) {
			const uint BASE = 0x80000000;
			int nLeft = rgLeft.Length;
			int nRight = rgRight.Length;
			
			fsN* pLeft2 = null;
			fixed (fsN* pLeft = rgLeft) {
				fixed (fsN* pRight2 = rgRight)
				fixed (uint* pBuf00 = rgBuf0)
				fixed (uint* pBuf11 = rgBuf1) {
					uint* pBuf1 = pBuf00;
					uint* pBuf0 = pBuf11;

					pLeft2 = pLeft;

					uint hashPrefix = BASE;
					
					for (int ii = 1; ii <= nLeft; ++ii) {
						// Checked once per left row, so a cancel takes effect no later than the
						// end of the current row.
						ThreadCanceler.CheckCancel();
						// Rows alternate between the two buffers: odd rows write into rgBuf0 and
						// read rgBuf1, even rows the reverse, so only two rows of the matrix are
						// ever held.
						if (0 == (ii & 1)) { pBuf0 = pBuf11; pBuf1 = pBuf00; } else { pBuf0 = pBuf00; pBuf1 = pBuf11; }

						// The first cell of each row carries a running prefix starting at BASE,
						// raised by each left item's weight; the low two bits are forced to 3. For
						// WsL with hWN of 2 and 5, row 1 gets 0x80000010 | 3 and row 2 gets
						// 0x80000038 | 3.
						hashPrefix += UHI(rgLeft[ii - 1]);
						((uint*)pBuf1)[0] = hashPrefix | 3;

						// вычисляем только один ряд матрицы локального выравнивания
						//   если матрица нулевой размерности, то ничего и не делаем
						fixed (byte* pRG_ii = rgHist[ii])
						    vh.I5((IntPtr)pLeft2, (IntPtr)pRight2, (IntPtr)pBuf0, (IntPtr)pBuf1, nRight, minimalFlag, (IntPtr)pRG_ii);
						pLeft2++;
					}
				}
			}
		}
	}

	/// <summary>
	/// Подсчитывает изменения на кижней строке MyersDiff 
	/// </summary>
	internal sealed class OsS: Fg<int> {
		private OsS() { }
		public static readonly OsS Puc = new OsS();
		
		public Devart.Shell.ComparisonState[] Gup(List<LexemsString> lnsLeft, List<LexemsString> lnsRight) {
			var rgLeft = new int[lnsLeft.Count];
			var rgRight = new int[lnsRight.Count];
			int i = 0;
			// Lines are compared only by hash code, so two different lines with the same hash
			// count as a match.
			foreach (LexemsString lex in lnsLeft) rgLeft[i++] = lex.GetHashCode();
			i = 0;
			foreach (LexemsString lex in lnsRight) rgRight[i++] = lex.GetHashCode();
			return Xus(rgLeft, rgRight);
		}

		/// <summary>
		/// Сравнение лексем пополной схеме, но на основе хеш-кодов
		/// </summary>
		public Devart.Shell.ComparisonState[] tuu(LexemsString left, LexemsString right) {
			var rgLeft = new int[left.Length];
			var rgRight = new int[right.Length];
			int i = 0;
			foreach (LexemItem lex in left) rgLeft[i++] = lex.GetHashCode();
			i = 0;
			foreach (LexemItem lex in right) rgRight[i++] = lex.GetHashCode();
			return Xus(rgLeft, rgRight);
		}
	
		protected override bool Equals(int a, int b) {
			return a == b;
		}

		protected override uint UHI(int a) {
			return 400;
		}

		// собственно алгоритм Myer
		protected override unsafe void GHa(int[]/*!*/ rgLeft, int[]/*!*/ rgRight, uint[]/*!*/ rgBuf0, uint[]/*!*/ rgBuf1, byte[][]/*!*/ rgHist) {
			const uint BASE = 0x80000000;
			int nLeft = rgLeft.Length;
			int nRight = rgRight.Length;
			
			fixed (int* pLeft = rgLeft)
			fixed (int* pRight2 = rgRight)
			fixed (uint* pBuf00 = rgBuf0)
			fixed (uint* pBuf11 = rgBuf1) {
				uint* pBuf1 = pBuf00;
				uint* pBuf0 = pBuf11;

				int* pLeft2 = pLeft;

				uint hashPrefix = BASE;
				
				for (int ii = 1; ii <= nLeft; ++ii) {
					ThreadCanceler.CheckCancel();
					if (0 == (ii & 1)) { pBuf0 = pBuf11; pBuf1 = pBuf00; } else { pBuf0 = pBuf00; pBuf1 = pBuf11; }

					// Every token has the same weight of 400, matching UHI, so the prefix grows
					// evenly per row.
					hashPrefix += 400;
					((uint*)pBuf1)[0] = hashPrefix | 3;

					// вычисляем только один ряд матрицы локального выравнивания
					//   если матрица нулевой размерности, то ничего и не делаем
					fixed (byte* pRG_ii = rgHist[ii])
						vh.Hd(*pLeft2, (IntPtr)pRight2, (IntPtr)pBuf0, (IntPtr)pBuf1, nRight, (IntPtr)pRG_ii);
					
					pLeft2++;
				}
			}
		}
	}

	static class vsU {
		/// <summary>
		/// Вспомогательная функция для вставки/удаления диапазона лексем в коллекцию линий
		/// </summary>
		/// <typeparam name="TLine">Строка коллекции или Что-то, что бы могло быть сохранеено в массиве. В частности LexemItem</typeparam>
		/// <param name="length">длинна лексем для добавления</param>
		/// <param name="beforeState">состояние до правки. true - линии существуют; false - линии для вставки созданы отдельно, как лексемы и их нужно вставить в RawData</param>
		/// <param name="rgLineData">сырые данные линий лексем</param>
		/// <param name="iLine">номер первый линии лексем для вставки/удаления</param>
		/// <param name="AddLines">количество(дельта) линий для вставки/удаления</param>
		/// <param name="rgLine">Что-то, что бы мы могли обратно брать из rgLineData. При удалении - сама лексема, при добалении диапазона пустой линии - строка</param>
		/// <returns>Были ли сделаны изменения в rgLine</returns>
		public static bool ack<TLine>(int length, bool beforeState, ref TLine[]/*!*/ rgLineData,
		                             ref int /*!*/ iLine, ref int /*!*/ AddLines, out int iLinesResult, out TLine rgLine) {
			iLinesResult = 0;
			rgLine = default(TLine);
			if (0 == length) return false; // нам ничего и не нужно
			if (0 == AddLines) return false; // и ничего не нужно

			// iLine2 is the other end of the range. Both ends are clamped into the data, and
			// AddLines is recomputed from the clamped ends, so the caller sees the count actually
			// applied.
			int iLine2 = iLine - AddLines;
			if (iLine2 < 0) { iLine -= iLine2; iLine2 = 0; }
			if (iLine >= length + AddLines) iLine = length + AddLines - 1;
			if (iLine < 0) iLine = 0;
			if (iLine2 >= length) iLine2 = length - 1; // удаление диапазона за пределами rgLineData
			if (iLine2 < 0) iLine2 = 0;
			AddLines = iLine - iLine2;

			// The lower end of the range; the line returned in rgLine is read from here.
			iLinesResult = Math.Min(iLine, iLine2);
			
			if (null != rgLineData && 0 != AddLines) {
				// Reads before any bounds check, so rgLineData must hold more than iLinesResult
				// items whenever AddLines is not zero.
				rgLine = rgLineData[iLinesResult];
				
				TLine rgLine2 = default(TLine);
				if (beforeState && iLinesResult >= 0 && iLinesResult < rgLineData.Length)
					rgLine2 = rgLineData[iLinesResult];
				
				if (AddLines < 0) {
					// Removal: the tail is shifted down over the range, then the array is
					// shortened; AddLines is negative here.
					System.Array.Copy(rgLineData, iLine2, rgLineData, iLine, rgLineData.Length - iLine2);
					System.Array.Resize(ref rgLineData, rgLineData.Length + AddLines);
				
				} else {
					int lenOld = rgLineData.Length;
					// Insertion: the array is grown first so the tail can be shifted up, then the
					// gap is filled with the saved line, or with default when beforeState is
					// false.
					System.Array.Resize(ref rgLineData, lenOld + AddLines);
					System.Array.Copy(rgLineData, iLine2, rgLineData, iLine, lenOld - iLine2); // перемещение остальных
					for (int q = iLine2 + 1; q < iLine; ++q) rgLineData[q] = rgLine2; // заполнение вставленных
				}

				return true;
			}
			
			return false;
		}

	}
}
