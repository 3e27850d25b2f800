using System;

namespace Devart.Shell.TextCompare
{
	/// <summary>An editor that tells when it starts loading a text.</summary>
	public interface ILoadingNotifier
	{
		event EventHandler Loading;
	}
}
