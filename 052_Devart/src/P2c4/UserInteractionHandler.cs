/*
 * Shows host message boxes for questions raised during version-control work and writes the user's
 * answer back into the argument object. Ask first moves itself onto the UI thread when needed,
 * then shows a yes/no dialog for bool arguments or a single-button notice for object arguments;
 * any other type argument leaves the arguments untouched.
 */
using System;

using Devart.SytaTor.VersionControl;
using Devart.Shell;

namespace P2c4 
{
  internal class UserInteractionHandler : IUserInteractionHandler
  {
    public void Ask<T>(InteractionHandlerArgs<T> a)
    {
      if (ServiceManager.SyncInvoke.InvokeRequired)
      {
        // Invoke re-enters Ask on the synchronizing thread, where InvokeRequired is false, so the
        // dialog branch runs there.
        ServiceManager.SyncInvoke.Invoke(new System.Windows.Forms.MethodInvoker(delegate { Ask(a); }), null);
      }
      else
      {
        // Checking typeof(T) first means the cast through object yields the same instance instead
        // of null.
        if (typeof(T) == typeof(bool))
        {
          AskYesNo((object)a as InteractionHandlerArgs<bool>);
        }
        else if (typeof(T) == typeof(object))
        {
          Notify((object)a as InteractionHandlerArgs<object>);
        }
      }
    }

    private void Notify(InteractionHandlerArgs<object> a)
    {
      if (a.AllowRemember)
      {
        // A property can't be passed by ref, so the flag is copied into a local and written back
        // afterwards.
        bool remember = a.Remember;
        ServiceManager.Messages.ShowMessage(ServiceManager.Windows.DialogOwner, a.Question, ServiceManager.Messages.DefaultCaption, String.Empty,
          new []{ a.AcceptText ?? GlossaryRes.OkButton }, 0, 1, MessageIcon.Question, StringsRes.DoNotShowMessageAgain, ref remember);
        a.Remember = remember;
      }
      else
      {
        ServiceManager.Messages.ShowMessage(ServiceManager.Windows.DialogOwner, a.Question, ServiceManager.Messages.DefaultCaption, String.Empty,
          new []{ a.AcceptText ?? GlossaryRes.OkButton }, 0, 1, MessageIcon.Question);
      }
    }

    private void AskYesNo(InteractionHandlerArgs<bool> a)
    {
      int res;
      if(a.AllowRemember)
      {
        bool remember = a.Remember;
        res = ServiceManager.Messages.ShowMessage(ServiceManager.Windows.DialogOwner, a.Question, ServiceManager.Messages.DefaultCaption, String.Empty,
          new []{ a.AcceptText ?? GlossaryRes.YesButton, a.DenyText ?? GlossaryRes.NoButton}, 0, 1, MessageIcon.Question, StringsRes.DoNotShowMessageAgain, ref remember);
        // The accept button comes first in the array, so only result 0 means yes; any other result
        // counts as no.
        a.Response = res == 0;
        a.Remember = remember;
      }
      else
      {
        res = ServiceManager.Messages.ShowMessage(ServiceManager.Windows.DialogOwner, a.Question, ServiceManager.Messages.DefaultCaption, String.Empty,
          new []{ a.AcceptText ?? GlossaryRes.YesButton, a.DenyText ?? GlossaryRes.NoButton}, 0, 1, MessageIcon.Question);
        a.Response = res == 0;
      }
      // With the Autotest feature on, a result of 2 is turned into yes and is remembered whenever
      // remembering is allowed.
      if (ServiceManager.Features.IsAvailable("Autotest") && res == 2)
      {
        a.Response = true;
        a.Remember = a.AllowRemember;
      }
    }
  }
}
