/*
 * Contract for an executable action that the IoC containers resolve by type.
 */
using System.ComponentModel.Design;
using System.ComponentModel;


namespace Devart.IoC
{
  public interface IAction
  {
    bool Enabled { get; }
    string Description { get; }
    bool Execute(params object[] args);
  }
}
