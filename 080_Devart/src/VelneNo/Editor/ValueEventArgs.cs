/*
 * Carries one object with an event; RulerControl passes the dragged marker in it.
 */
namespace VelneNo.Editor {
  using System;

  internal class ValueEventArgs : EventArgs {
    public object Value;

    public ValueEventArgs(object value) {
      this.Value = value;
    }
  }
}
