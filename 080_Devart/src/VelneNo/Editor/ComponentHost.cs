/*
 * A component hidden from the toolbox that creates its own empty Container; the overload that
 * takes a container first adds itself to that container.
 */
using System.ComponentModel;

namespace VelneNo.Editor
{
  [ToolboxItem(false)]
  internal class ComponentHost : Component
  {
    private System.ComponentModel.Container components;

    public ComponentHost(System.ComponentModel.IContainer container)
    {
      container.Add((System.ComponentModel.IComponent) this);
      this.InitializeComponent();
    }

    public ComponentHost() => this.InitializeComponent();

    private void InitializeComponent() => this.components = new System.ComponentModel.Container();
  }
}
