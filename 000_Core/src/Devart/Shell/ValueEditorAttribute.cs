using System;

namespace Devart.Shell
{
  /// <summary>The dialog (an OptionValueEditor) that edits the value of the option.</summary>
  [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
  public sealed class ValueEditorAttribute : Attribute
  {
    public ValueEditorAttribute(Type editorType)
    {
      EditorType = editorType;
    }

    public Type EditorType { get; private set; }
  }
}
