/*
 * Walks one token stream once for many items together, so every feature's syntax context comes
 * from a single pass. Each item gets its own scanner state from its helper. Whitespace tokens go
 * only to UpdateOnWhitespace; other tokens go through CheckContextSuppressed and then Update.
 * After the scan, each helper turns its state into the syntax context and cut offset stored on the
 * item.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.Lexer;
using Devart.SytaTor.ZalbeLia.Core.Features.Common;
using Devart.SytaTor.ZalbeLia.Core.Search;
using Devart.Shell;

namespace Devart.SytaTor.ZalbeLia.Core.ContextDetection
{
	public sealed class SyntaxContextDetector
	{
		private const int WhitespacesTokenType = 13;

		private readonly SqlSyntaxSchema sqlSyntaxSchema;
		private readonly CancellationToken token;

		public SyntaxContextDetector(IIocContainer container, CancellationToken token)
		{
			// Throws InvalidCastException if the container's ISyntaxSchema is not a
			// SqlSyntaxSchema.
			this.sqlSyntaxSchema = (SqlSyntaxSchema)container.Resolve<ISyntaxSchema>();
			this.token = token;
		}

		public void FillSyntaxContext(List<ContextProcessData> processDataList, ITokenStreamEx tokens)
		{
			List<SyntaxContextData> dataList = new List<SyntaxContextData>();

			foreach (var processData in processDataList)
			{
				var data = new SyntaxContextData(processData);
				data.State = data.Helper.CreateState(this.sqlSyntaxSchema);
				dataList.Add(data);
			}

			UpdateContext(dataList, tokens);
		}

		/// <summary>
		/// An incomplete token always counts as OnToken. Start is tested before end, so a caret on
		/// an empty token counts as OnTokenStart. Otherwise Contains decides: zero gives OnToken, a
		/// positive result AfterToken, and a negative one BeforeToken.
		/// </summary>
		private RelativePosition GetRelativePosition(IToken token, Point position)
		{
			if (!token.IsComplete)
			{
				return RelativePosition.OnToken;
			}
			if (position == token.Start)
			{
				return RelativePosition.OnTokenStart;
			}
			if (position == token.End)
			{
				return RelativePosition.OnTokenEnd;
			}
			int num = new TextSpan(token.Start, token.End).Contains(position);
			if (num >= 0)
			{
				if (num <= 0)
				{
					return RelativePosition.OnToken;
				}
				return RelativePosition.AfterToken;
			}
			return RelativePosition.BeforeToken;
		}

		private void UpdateContext(List<SyntaxContextData> dataList, ITokenStreamEx tokens)
		{
			IToken prev = null;

			SqlToken token;

			for (; ; )
			{
				this.token.ThrowIfCancellationRequested();

				token = (SqlToken)tokens.LT(1);
				tokens.Consume();

				// Whitespace reaches only items still detecting, and the continue skips the rest
				// of the body, so a whitespace token never becomes prev.
				if (token.Type == WhitespacesTokenType)
				{
					foreach (var data in dataList.Where(f => f.ContinueDetection))
					{
						data.State.UpdateOnWhitespace(token, GetRelativePosition(token, data.Position));
					}

					continue;
				}

				bool hasAtLeastOneToParse = false;

				foreach (var data in dataList)
				{
					this.token.ThrowIfCancellationRequested();

					// A finished item that wants the token after its end takes the first
					// non-whitespace token seen after it stopped.
					if (!data.ContinueDetection)
					{
						if (data.Helper.GetTokenAfterEnd && data.TokenAfterEnd == null)
						{
							data.TokenAfterEnd = token;
						}
						continue;
					}

					var positionToken = GetRelativePosition(token, data.Position);

					data.Helper.CheckContextSuppressed(token, prev, positionToken);

					data.ContinueDetection = data.State.Update(token, positionToken, data.Position);

					// Stopping on a token whose start equals the caret makes that same token the
					// one after the end.
					if (data.Helper.GetTokenAfterEnd && !data.ContinueDetection && positionToken == RelativePosition.OnTokenStart)
					{
						data.TokenAfterEnd = token;
					}

					hasAtLeastOneToParse |= (data.ContinueDetection || (data.Helper.GetTokenAfterEnd && data.TokenAfterEnd == null));
				}

				// The scan ends once no item wants more tokens, or right after the EOF token.
				if (!hasAtLeastOneToParse)
				{
					break;
				}

				prev = token;

				if (token.IsEof)
				{
					break;
				}
			}

			foreach(var data in dataList)
			{
				this.token.ThrowIfCancellationRequested();

				// The helper's cut offset is written back through SyntaxContextData into the
				// ContextProcessData, where the code pass reads it.
				data.EntireContext.SyntaxContext = data.Helper.CreateSyntaxContext(data.State, data.Position, data.TokenAfterEnd, out Point cutOffset);
				data.CutOffset = cutOffset;
			}
		}
	}
}
