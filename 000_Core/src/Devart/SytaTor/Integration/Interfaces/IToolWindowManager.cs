using System;
using System.Drawing;
using EnvDTE;
using EnvDTE80;

namespace Devart.SytaTor.Integration.Interfaces
{
  /// <summary>
  /// Makes the add-ins' tool windows in the host IDE: a window for a control type under its GUID, caption and icon,
  /// or the open one with that GUID.
  /// </summary>
  public interface IToolWindowManager
  {
    void Initialize(AddIn addIn, DTE2 application);

    IAddinToolWindow Create(Type controlType, string guid, string caption, Image image);
  }
}
