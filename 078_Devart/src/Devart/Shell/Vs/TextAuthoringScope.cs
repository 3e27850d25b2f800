/*
 * Builds the editor's authoring scope for one parse request, working on the text buffer of the
 * request's view. The constructor locks that buffer, gets the language source stored in the
 * buffer's user data, and parses it only for a Check request. When the sink asks for hidden
 * regions and editor preferences allow it, the constructor walks the outline tree and registers
 * each region node as a collapsible region. The data-tip, declaration, method and goto overrides
 * return empty results. A private character scanner can find a matching bracket in the buffer.
 */
using System;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.TextManager.Interop;
using Microsoft.VisualStudio.Package;
using Devart.Shell.LanguageService;
using Marshal=System.Runtime.InteropServices.Marshal;
using VelneNo.Editor;
using VelneNo.Syntax;
using VelneNo.Templates;


namespace Devart.Shell.Vs {
	public class TextAuthoringScope : AuthoringScope {

		private ISource _source;
		private IVsTextLines _textLines;
		private ParseRequest _request;

		public TextAuthoringScope(ParseRequest req, LanguageService ls) {

			// The buffer is locked before reading user data and parsing, and the finally block
			// unlocks it on every path, including the early return and caught exceptions.
			req.View.GetBuffer(out _textLines);
			_textLines.LockBufferEx(0);

			try {
				_source = VsHelper.GetUserData(_textLines, CommandSet.SourceKey) as ISource;
				// Without a source attached to the buffer the constructor returns early and leaves
				// _request unset.
				if (_source == null)
					return;
					
				_request = req;
				// lock the model
				lock (_source) {
					// Of all the reasons, only Check triggers a parse, and every other case does
					// nothing.
					switch (req.Reason) {
						case ParseReason.Check:
							_source.Parse();
							break;
						case ParseReason.None:
							break;
						case ParseReason.MemberSelect:
							break;
						case ParseReason.HighlightBraces:
							break;
						case ParseReason.MemberSelectAndHighlightBraces:
							break;
						case ParseReason.MatchBraces:
							break;
						case ParseReason.CompleteWord:
							break;
						case ParseReason.DisplayMemberList:
							break;
						case ParseReason.QuickInfo:
							break;
						case ParseReason.MethodTip:
							break;
						case ParseReason.Autos:
							break;
						case ParseReason.CodeSpan:
							break;
						case ParseReason.Goto:
							break;
						default:
							break;
					}

					// The preferences user data is cast without a check, so a missing or different
					// object throws here, and the catch block passes that exception to
					// ServiceManager.HandleException.
					if (req.Sink != null && req.Sink.HiddenRegions && ((EditorLangPreferences)VsHelper.GetUserData(_textLines, CommandSet.EditorPreferencesKey)).ProcessRegions) {
						Attach(((IOutline)_source).Root, req.Sink);
						req.Sink.ProcessHiddenRegions = true;
					}
				}
			} catch (Exception exception) {
				ServiceManager.HandleException(this, exception);
			} finally {
				_textLines.UnlockBufferEx(0);
			}

		}

		public override string GetDataTipText(int line, int col, out TextSpan span) {
			span = new TextSpan();
			return "";
		}

		public override Declarations GetDeclarations(IVsTextView view, int line, int col, TokenInfo info, ParseReason reason) {
			return null;
		}

		public override Methods GetMethods(int line, int col, string name) {
			return null;
		}

		public override string Goto(VSConstants.VSStd97CmdID cmd, IVsTextView textView, int line, int col, out TextSpan span) {
		    span = new TextSpan();
			return string.Empty;
		}

		/// <summary>
		/// Recurses depth-first over the whole outline, adding an expanded, client-controlled
		/// region for each node flagged IsRegion. The banner comes from Outline_Text or defaults to
		/// "...". The start comes from Declaration_Scope when present and otherwise from the node
		/// span's top-left, while the end is always the span's bottom-right.
		/// </summary>
		private void Attach(IOutlineNode node, AuthoringSink sink) {
			if (((ISyntaxNode) node).IsRegion) {
				NewHiddenRegion nhr = new NewHiddenRegion();
				ISyntaxAttribute attr = ((ISyntaxNode) node).FindAttribute("Outline_Text");
				nhr.pszBanner = attr != null ? attr.Value.ToString() : "...";
                nhr.iType = 1;
				nhr.dwBehavior = (uint)HIDDEN_REGION_BEHAVIOR.hrbClientControlled;
				nhr.dwState = (uint)HIDDEN_REGION_STATE.hrsExpanded;
				nhr.dwClient = 0;
				attr = ((ISyntaxNode) node).FindAttribute("Declaration_Scope");
				if (attr != null) {
					nhr.tsHiddenText.iStartIndex = attr.Position.X;
					nhr.tsHiddenText.iStartLine = attr.Position.Y;
				} else {
					nhr.tsHiddenText.iStartIndex = node.TextSpan.Left;
					nhr.tsHiddenText.iStartLine = node.TextSpan.Top;
				}
				nhr.tsHiddenText.iEndIndex = node.TextSpan.Right;
				nhr.tsHiddenText.iEndLine = node.TextSpan.Bottom;
				sink.AddHiddenRegion(nhr);
			}
			if (node.HasChildren)
				foreach (IOutlineNode child in node.Nodes) {
						Attach(child, sink);
				}
		}


		/// <summary>
		/// Steps one character at a time from (line, col), forward or backward, looking for an
		/// opening token and skipping nested pairs. For example, scanning backward over "f(a(b)c)"
		/// from the last ')' with count 0: that first ')' is rejected, the inner ')' raises count
		/// to 1, '(' lowers it to 0, and the next '(' returns true.
		/// </summary>
		private bool Scan(ref int line, ref int col, char[] tokenOpen, char[] tokenClose, int count, int limit, bool reverse, ref int tokenIndex) {
			
			IVsTextStream textStream;
			IntPtr ptr;
			int pos, posLine, size, character, index;
			bool result;

			textStream = _textLines as IVsTextStream;
			if (textStream == null)
				return false;
			
			result = false;
			posLine = reverse ? -1 : 1;
			// Holds one UTF-16 character copied from the stream on each step.
			ptr = Marshal.AllocHGlobal(4);
			if (textStream.LockBuffer() < 0) {
				Marshal.FreeHGlobal(ptr);
				return false;
			}
			
			try {
				Marshal.ThrowExceptionForHR(textStream.GetPositionOfLineIndex(line, col, out pos));
				Marshal.ThrowExceptionForHR(textStream.GetSize(out size));
				bool reject = true;
				
				while (pos >= 0 && pos < size) {
					
					if (textStream.GetStream(pos, 1, ptr) < 0)
						break;
					
					character = Marshal.ReadInt16(ptr);
					
					if (TokenSeek((char) character, tokenOpen, out index)) {
						// A tokenIndex of -1 lets the first opening token found fix which pair is
						// matched.
						if (tokenIndex == -1)
							tokenIndex = index;
						if (tokenIndex == index) {
							if (count > 0)
								count--;
							else {
								result = true;
								break;
							}
						}
					} else if (TokenSeek((char) character, tokenClose, out index))
						if (tokenIndex == index){
							if (reject)
								reject = false;
							else
								count++;
						}

					// A limit of zero or less means the scan is uncapped.
					if (limit > 0)
						if (--limit == 0) break;

					pos += posLine;
				}
				
				// Writes the stopping position back to line and col even when nothing matched;
				// HRESULT failures are swallowed and result keeps its value.
				Marshal.ThrowExceptionForHR(textStream.GetLineIndexOfPosition(pos, out line, out col));
				
			} catch {

			} finally {
				textStream.UnlockBuffer();
				Marshal.FreeHGlobal(ptr);
			}

			return result;
		}
		
		/// <summary>
		/// Returns the index of the first equal entry, or -1 and false for no match or a null
		/// array.
		/// </summary>
		private bool TokenSeek(char token, char[] tokens, out int index) {
			if (tokens != null) {
				for (index = 0; index < tokens.Length; index++)
					if (token == tokens[index])
						return true;
			}
			index = -1;
			return false;
		}

	}
}
