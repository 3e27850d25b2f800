/*
 * Answers the version-control layer's questions to the user with shell message boxes, moving to
 * the UI thread first when needed. Ask<T> dispatches by T: bool gets a two-button question whose
 * answer is stored in Response, object gets a single-button message, and any other T is ignored.
 * When AllowRemember is set, the state of the "do not show again" checkbox is copied back into
 * Remember.
 */
using Devart.SytaTor.VersionControl;
using Devart.Shell;
using Devart.Shell.Common.Utils;
using Devart.Windows.Forms;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraTreeList;
using Devart.Shell.Controls;

namespace Devart.SytaTor.VersionControl
{
    class UserInteractionHandler : IUserInteractionHandler
    {
        public void Ask<T>(InteractionHandlerArgs<T> args)
        {
            if (ServiceManager.SyncInvoke.InvokeRequired)
            {
                // Re-runs this same Ask through SyncInvoke when it is called off the required
                // thread, then returns without showing anything itself.
                ServiceManager.SyncInvoke.Invoke(new MethodInvoker(() => Ask(args)), null);
                return;
            }

            if (typeof (T) == typeof (bool))
            {
                var boolArgs = args as InteractionHandlerArgs<bool>;
                // Overload resolution prefers the non-generic Ask(InteractionHandlerArgs<bool>)
                // over Ask<bool>, so this does not recurse; renaming or removing that overload
                // would make this call loop back here.
                Ask(boolArgs);
                return;
            }

            if (typeof (T) == typeof (object))
            {
                var objectargs = args as InteractionHandlerArgs<object>;
                Show(objectargs);
            }
        }

        void Show(InteractionHandlerArgs<object> args)
        {
            if (args.AllowRemember)
            {
                // The checkbox state goes in through a local, since a property cannot be passed by
                // ref, and is then written back.
                var remember = args.Remember;
                ServiceManager.Messages.ShowMessage(ServiceManager.Windows.DialogOwner, args.Question, ServiceManager.Messages.DefaultCaption,
                    string.Empty, new [] {args.AcceptText ?? GlossaryRes.OkButton}, 0, 1, Devart.Shell.MessageIcon.Question, StringsRes.DoNotShowMessageAgain, ref remember);
                args.Remember = remember;
            }
            else
            {
                // The single button's result is ignored; showing the message is the whole answer.
                ServiceManager.Messages.ShowMessage(ServiceManager.Windows.DialogOwner, args.Question, ServiceManager.Messages.DefaultCaption,
                 string.Empty, new[] { args.AcceptText ?? GlossaryRes.OkButton }, 0, 1, Shell.MessageIcon.Question);
            }
        }

        void Ask(InteractionHandlerArgs<bool> args)
        {
            int result;
            if (args.AllowRemember)
            {
                var remember = args.Remember;
                result = ServiceManager.Messages.ShowMessage(ServiceManager.Windows.DialogOwner, args.Question, ServiceManager.Messages.DefaultCaption,
                                           string.Empty, new[] { args.AcceptText ?? GlossaryRes.YesButton, args.DenyText ?? GlossaryRes.NoButton }, 0, 1,
                                           Shell.MessageIcon.Question, StringsRes.DoNotShowMessageAgain, ref remember);
                // Response is true only when button 0, the accept or Yes button, is chosen; any
                // other result gives false.
                args.Response = result == 0;
                args.Remember = remember;
            }
            else
            {
                result = ServiceManager.Messages.ShowMessage(ServiceManager.Windows.DialogOwner, args.Question, ServiceManager.Messages.DefaultCaption,
                                           string.Empty, new[] { args.AcceptText ?? GlossaryRes.YesButton, args.DenyText ?? GlossaryRes.NoButton }, 0, 1,
                                            Shell.MessageIcon.Question);
                args.Response = result == 0;
            }

            // Only under the "Autotest" feature does a result of 2 force Response to true and set
            // Remember to AllowRemember.
            if (ServiceManager.Features.IsAvailable("Autotest"))
                if (result == 2)
                {
                    args.Response = true;
                    args.Remember = args.AllowRemember;
                }
        }
    }
}
