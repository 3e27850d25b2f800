/*
 * Sets the shell-wide VisualStyle option from the Visual Studio theme. On IDE versions below 11 it
 * sets a fixed style once, chosen by IDE type. Otherwise it subscribes to shell broadcast
 * messages, sets the style immediately, and recomputes it whenever one of two message ids arrives.
 * The style comes from the themed tool-window background: an exact dark or white match selects the
 * 2013 dark or light style, and any other colour selects the 2010 style. Unload removes the
 * subscription before the base class unloads.
 */
using System;
using System.Runtime.CompilerServices;
using System.Drawing;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

namespace VisualStyles
{
  internal class VisualStyleService : Devart.Shell.VisualStyleService, IVsBroadcastMessageEvents
  {
    [MethodImpl(MethodImplOptions.NoInlining)]
    public VisualStyleService(Microsoft.VisualStudio.OLE.Interop.IServiceProvider oleServiceProvider, Devart.Shell.IShellInitParameters initParameters)
    {
      _serviceProvider = new ServiceProvider(oleServiceProvider);
      _initParameters = initParameters;
      // Older IDEs skip the subscription, so _broadcastCookie stays 0 and Unload does not touch
      // broadcast messages.
      if (initParameters.IdeVersion.Major < 11)
      {
        if (initParameters.IdeType == Devart.Shell.IdeType.ShellIntegratedClient)
        {
          Devart.Shell.ServiceManager.Options.SetValue("Shell", "VisualStyle", Devart.Shell.VisualStyle.VisualStudio2010);
        }
        else
        {
          Devart.Shell.ServiceManager.Options.SetValue("Shell", "VisualStyle", Devart.Shell.VisualStyle.Office2010);
        }
      }
      else
      {
        var _shell = (IVsShell)_serviceProvider.GetService(typeof(SVsShell).GUID);
        // The cookie returned here is what Unload needs later to unsubscribe.
        _shell.AdviseBroadcastMessages(this, out _broadcastCookie);
        UpdateVisualStyle();
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public int OnBroadcastMessage(uint msg, IntPtr wParam, IntPtr lParam)
    {
      // Every other message is ignored, and 0 is returned in all cases.
      if (msg == 794 || msg == 21)
      {
        UpdateVisualStyle();
      }
      return 0;
    }
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void Unload()
    {
      // A zero cookie means no subscription was made.
      if(_broadcastCookie > 0)
      {
        var _shell = (IVsShell)_serviceProvider.GetService(typeof(SVsShell));
        _shell.UnadviseBroadcastMessages(_broadcastCookie);
      }
      base.Unload();
    }
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void UpdateVisualStyle()
    {
      var _background = GetToolWindowBackground();
      // Only the missing-service case in GetToolWindowBackground returns Color.Empty, and the
      // current option is then left as it is.
      if(_background == Color.Empty)
      {
        return;
      }
      
      Devart.Shell.VisualStyle _visualStyle;
      // The comparison is exact, so a colour that differs by a single channel step falls through
      // to VisualStudio2010.
      if(_background == DarkBackground)
      {
        _visualStyle = Devart.Shell.VisualStyle.VisualStudio2013Dark;
      }
      else if(_background == WhiteBackground)
      {
        _visualStyle = Devart.Shell.VisualStyle.VisualStudio2013Light;
      }
      else
      {
        _visualStyle = Devart.Shell.VisualStyle.VisualStudio2010;
      }
      
      Devart.Shell.ServiceManager.Options.SetValue("Shell", "VisualStyle", _visualStyle);
    }
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    private Color GetToolWindowBackground()
    {
      var _category = new System.Guid("624ed9c3-bdfd-41fa-96c3-7c824ea32e3d");
      var _uiShell = _serviceProvider.GetService(typeof(SVsUIShell).GUID) as IVsUIShell5;
      if(_uiShell == null)
      {
        return Color.Empty;
      }
      
      var _rawColor = _uiShell.GetThemedColor(ref _category, "ToolWindowBackground", 0u);
      // On a little-endian machine the low byte is red and the high byte alpha: 0xFF262525 gives
      // bytes 25 25 26 FF, which is alpha 255 and RGB 37,37,38, equal to DarkBackground.
      var _bytes = System.BitConverter.GetBytes(_rawColor);
      var _color = Color.FromArgb(_bytes[3], _bytes[0], _bytes[1], _bytes[2]);

      return _color;
    }
    
    private static readonly Color DarkBackground = Color.FromArgb(37, 37, 38);
    private static readonly Color GrayBackground = Color.FromArgb(246, 246, 246);
    private static readonly Color WhiteBackground = Color.FromArgb(255, 255, 255);

    private uint _broadcastCookie;
    private ServiceProvider _serviceProvider;
    private Devart.Shell.IShellInitParameters _initParameters;
  }
}
