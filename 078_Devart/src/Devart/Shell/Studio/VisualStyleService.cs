/*
 * Tracks the shell's VisualStyle option: it reads the option when constructed and reads it again
 * when the Shell option group changes. StyleChanged is raised only when the new value differs from
 * the old one. Unload detaches from option-change notifications.
 */
using System;

namespace Devart.Shell.Studio
{
	public class VisualStyleService : IVisualStyleService
	{
		public VisualStyleService()
		{
			Style = (VisualStyle)ServiceManager.Options.GetValue("Shell", "VisualStyle");
			ServiceManager.Options.OptionsChanged += new OptionsChangedEventHandler(OptionsChanged);
		}

		private void OptionsChanged(string optionGroupId)
		{
			if (optionGroupId == "Shell")
			{
				VisualStyle style = (VisualStyle)ServiceManager.Options.GetValue("Shell", "VisualStyle");
				if (Style != style)
				{
					Style = style;
					if (StyleChanged != null)
						StyleChanged(this, EventArgs.Empty);
				}
			}
		}

		public VisualStyle Style { get; private set; }
		
		public event EventHandler StyleChanged;
		#region IService Members

		public void Unload()
		{
			IOptionService iOptions = ServiceManager.TryGetService<IOptionService>();
			if (iOptions != null)
				iOptions.OptionsChanged -= new OptionsChangedEventHandler(OptionsChanged);
		}

		#endregion
	}
}
