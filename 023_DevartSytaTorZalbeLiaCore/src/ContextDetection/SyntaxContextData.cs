/*
 * Scan-time view of one ContextProcessData. Helper, context and position are read through,
 * CutOffset writes back into the process data, and the public fields hold state that lasts for one
 * scan.
 */
using Devart.SytaTor.ZalbeLia.Core.Features.Common;
using Devart.SytaTor.LanguageService.Lexer;
using System.Drawing;

namespace Devart.SytaTor.ZalbeLia.Core.ContextDetection
{
	public class SyntaxContextData
	{
		private readonly ContextProcessData processData;

		public SyntaxContextData(ContextProcessData data)
		{
			this.processData = data;
		}

		public IContextHelper Helper => this.processData.Helper;

		public EntireContext EntireContext => this.processData.Context;

		public Point Position => this.processData.RelativePosition;

		public bool ContinueDetection = true;
		public IToken TokenAfterEnd;
		public IContextDetectorState State;

		public Point CutOffset
		{
			get => this.processData.CutOffset;
			set => this.processData.CutOffset = value;
		}
	}
}
