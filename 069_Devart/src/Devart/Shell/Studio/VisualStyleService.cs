/*
 * Keeps the current visual style read from the options service and raises StyleChanged when the
 * style option changes to a different value. It also raises SystemThemeChanged when the main
 * form's window procedure receives message 0x031A. If the main form does not exist yet, it waits
 * for ServiceCreated to report it and attaches then. Unload detaches the options listener.
 */
using System;

using Devart.Shell.Controls;
using Devart.Shell.Interfaces;

namespace Devart.Shell.Studio
{
	public class VisualStyleService : IService, IVisualStyleService
	{
		private const string StyleOptionName = "STYLE_OPTION_NAME";
		private const string StyleOptionDefault = "STYLE_OPTION_DEFAULT";

		private VisualStyle vsStyle;
		private EventHandler vsStyleChanged;
		private EventHandler vsSystemThemeChanged;

		public VisualStyleService()
		{
			Config((VisualStyle)ServiceManager.Options.GetValue(StyleOptionName, StyleOptionDefault));
			
			ServiceManager.Options.OptionsChanged += new OptionsChangedEventHandler(OnOptionsChanged);

			MainForm mform = ServiceManager.TryGetService<IMainForm>() as MainForm;
			if (mform != null)
			{
				mform.AddWindowProcHandler(new MainForm.WindowProcEventHandler(OnWindowProc));
			}
			else
			{
				ServiceManager.ServiceCreated += new ServiceCreatedEventHandler(OnServiceCreated);
			}
		}

		private void OnServiceCreated(Guid typeProvider, object instance)
		{
			if (typeProvider == typeof(IMainForm).GUID)
			{
				// Removing a newly created delegate works because delegates compare by target and
				// method. Detaching here stops the window handler from being added again for any
				// later main-form creation.
				ServiceManager.ServiceCreated -= new ServiceCreatedEventHandler(OnServiceCreated);
				
				MainForm mform = instance as MainForm;
				if (mform != null)
				{
					mform.AddWindowProcHandler(new MainForm.WindowProcEventHandler(OnWindowProc));
				}
			}
		}

		private void OnOptionsChanged(string sOption)
		{
			if (sOption == StyleOptionName)
			{
				VisualStyle newstyle = (VisualStyle)ServiceManager.Options.GetValue(StyleOptionName, StyleOptionDefault);

				// Setting the option to the value already held changes nothing and raises no
				// event.
				if (Style != newstyle)
				{
					Config(newstyle);

					if (vsStyleChanged != null)
					{
						vsStyleChanged(this, EventArgs.Empty);
					}
				}
			}
		}

		private bool OnWindowProc(ref System.Windows.Forms.Message m)
		{
			if (m.Msg == 0x031A)
			{
				if (vsSystemThemeChanged != null)
				{
					vsSystemThemeChanged(this, EventArgs.Empty);
				}
			}
			return false;
		}

		public VisualStyle Style
		{
			get
			{
				return vsStyle;
			}
		}

		private void Config(VisualStyle style)
		{
			vsStyle = style;
		}

		/// <summary>
		/// Handlers are stored in vsStyleChanged, which is null when there are no subscribers; the
		/// raise site checks for that before invoking it.
		/// </summary>
		public event EventHandler StyleChanged
		{
			add
			{
				vsStyleChanged = (EventHandler)Delegate.Combine(vsStyleChanged, value);
			}
			remove
			{
				vsStyleChanged = (EventHandler)Delegate.Remove(vsStyleChanged, value);
			}
		}

		public event EventHandler SystemThemeChanged
		{
			add
			{
				vsSystemThemeChanged = (EventHandler)Delegate.Combine(vsSystemThemeChanged, value);
			}
			remove
			{
				vsSystemThemeChanged = (EventHandler)Delegate.Remove(vsSystemThemeChanged, value);
			}
		}

		/// <summary>
		/// Looks up the option service again instead of keeping a reference from the constructor.
		/// If no service is found, nothing is detached.
		/// </summary>
		public void Unload()
		{
			IOptionService service = ServiceManager.TryGetService<IOptionService>();
			if (service != null)
			{
				service.OptionsChanged -= new OptionsChangedEventHandler(OnOptionsChanged);
			}
		}
	}
}
