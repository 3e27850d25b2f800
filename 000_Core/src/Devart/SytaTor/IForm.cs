using System;

namespace Devart.SytaTor
{
  public interface IForm
  {
    System.Windows.Forms.DialogResult ShowDialog();
  }
}
