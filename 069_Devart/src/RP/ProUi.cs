using System;
using Devart.Shell;

namespace RP
{
	internal delegate void SimpleCallback();

	internal delegate void UserSettingsErrorHandler(YPl info, IUserSettings controller, Exception ex, ref bool cancel);

	internal delegate void PaneActionHandler(DPH action, string paneName, object[] args);

	internal delegate void PaneActionCallback(DPH action, string paneName, object[] args);

	internal delegate void ActionHandler(gEx action, params object[] args);
}
