// Stand-in for the DevExpress.XtraEditors.Registrator classes: the registry of editor kinds (EditorRegistrationInfo,
// EditorClassInfo), whose entries make an editor's settings by name, and the attribute naming a settings class's
// registration method (UserRepositoryItemAttribute).
using System;
using System.Collections.ObjectModel;
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors.Registrator
{
  public class EditorClassInfo
  {
    public EditorClassInfo(string name, Type editorType, Type propertiesType, Type viewInfoType, BaseEditPainter painter, bool designTimeVisible, System.Drawing.Image image)
    {
      Name = name;
      EditorType = editorType;
      PropertiesType = propertiesType;
      ViewInfoType = viewInfoType;
      Painter = painter;
      DesignTimeVisible = designTimeVisible;
      Image = image;
    }

    /// <summary>An editor kind without a toolbox image.</summary>
    public EditorClassInfo(string name, Type editorType, Type propertiesType, Type viewInfoType, BaseEditPainter painter, bool designTimeVisible)
      : this(name, editorType, propertiesType, viewInfoType, painter, designTimeVisible, (System.Drawing.Image)null)
    {
    }

    /// <summary>An editor kind with its toolbox image named by index and the class that makes its accessible object.</summary>
    public EditorClassInfo(string name, Type editorType, Type propertiesType, Type viewInfoType, BaseEditPainter painter, bool designTimeVisible, EditImageIndexes imageIndex, Type accessibleType)
      : this(name, editorType, propertiesType, viewInfoType, painter, designTimeVisible, (System.Drawing.Image)null)
    {
      ImageIndex = imageIndex;
      AccessibleType = accessibleType;
    }

    /// <summary>An editor kind with its toolbox image and the class that makes its accessible object.</summary>
    public EditorClassInfo(string name, Type editorType, Type propertiesType, Type viewInfoType, BaseEditPainter painter, bool designTimeVisible, System.Drawing.Image image, Type accessibleType)
      : this(name, editorType, propertiesType, viewInfoType, painter, designTimeVisible, image)
    {
      AccessibleType = accessibleType;
    }

    public EditImageIndexes ImageIndex { get; private set; }

    public Type AccessibleType { get; private set; }

    public string Name { get; private set; }

    public Type EditorType { get; private set; }

    public Type PropertiesType { get; private set; }

    public Type ViewInfoType { get; private set; }

    public BaseEditPainter Painter { get; private set; }

    public bool DesignTimeVisible { get; private set; }

    public System.Drawing.Image Image { get; private set; }

    /// <summary>New settings of this editor kind.</summary>
    public RepositoryItem CreateRepositoryItem()
    {
      return (RepositoryItem)Activator.CreateInstance(PropertiesType);
    }
  }

  /// <summary>The toolbox images of the editor kinds.</summary>
  public enum EditImageIndexes
  {
    TextEdit,
    ButtonEdit,
    ComboBoxEdit,
    ImageComboBoxEdit
  }

  public class EditorClassInfoCollection : Collection<EditorClassInfo>
  {
    public EditorClassInfo this[string name]
    {
      get
      {
        foreach (EditorClassInfo info in this)
          if (info.Name == name)
            return info;
        return null;
      }
    }

    /// <summary>Registers the kind once: a later registration of the same name takes the place of the earlier one.</summary>
    protected override void InsertItem(int index, EditorClassInfo item)
    {
      EditorClassInfo old = this[item.Name];
      if (old != null)
      {
        int at = IndexOf(old);
        SetItem(at, item);
        return;
      }
      base.InsertItem(index, item);
    }
  }

  public class EditorRegistrationInfo
  {
    private static readonly EditorRegistrationInfo defaultInfo = new EditorRegistrationInfo();
    private readonly EditorClassInfoCollection editors = new EditorClassInfoCollection();

    public static EditorRegistrationInfo Default
    {
      get { return defaultInfo; }
    }

    public EditorClassInfoCollection Editors
    {
      get { return editors; }
    }

    /// <summary>New settings of the editor kind registered under the name, or null.</summary>
    public RepositoryItem CreateRepositoryItem(string name)
    {
      EditorClassInfo info = editors[name];
      return info == null ? null : info.CreateRepositoryItem();
    }
  }

  [AttributeUsage(AttributeTargets.Class)]
  public sealed class UserRepositoryItemAttribute : Attribute
  {
    public UserRepositoryItemAttribute(string registerMethodName)
    {
      RegisterMethodName = registerMethodName;
    }

    /// <summary>The name of the settings class's static method that registers its editor kind.</summary>
    public string RegisterMethodName { get; private set; }
  }
}
