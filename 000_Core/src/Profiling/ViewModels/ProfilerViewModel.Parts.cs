using System.IO;
using System.Windows.Media;
using Devart.LinqInsight.Profiler.DTO;

namespace Profiling.ViewModels
{
	// The constructors of ProfilerViewModel's partial classes, which the part does not hold.
	internal sealed partial class ProfilerViewModel
	{
		private sealed partial class ProcessTreeNode
		{
			internal ProcessTreeNode(ProfileeInfo profilee, string text, ImageSource image, StackFrameInfo frame, bool isProcess, bool isAppDomain)
				: base(profilee, text ?? (string)GetMethodFullName(frame), GetMethodFullName(frame), image, isProcess, isAppDomain)
			{
				frameInfo = frame;
				if (frame != null)
				{
					MethodName = frame.MethodFullName;
					if (!string.IsNullOrEmpty(frame.FileName) && (CanOpen = File.Exists(frame.FileName)))
						NavigateTo = FrameItem.BuildNavigationUri(frame);
				}
			}
		}

		private sealed partial class MessageGrid
		{
			internal MessageGrid(TokenCache tokens) : base("LINQ", tokens)
			{
			}
		}

		private sealed partial class AdoOperationGrid
		{
			internal AdoOperationGrid(TokenCache tokens) : base("SQL", tokens)
			{
			}
		}

		private sealed partial class AdoCallGrid
		{
			internal AdoCallGrid(TokenCache tokens) : base("SQL", tokens)
			{
			}
		}
	}
}
