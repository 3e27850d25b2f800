/*
 * Keeps the names of metadata collections as string fields and supplies a component-model
 * converter for SQLiteParameter. The converter answers design-time serialization requests by
 * building an InstanceDescriptor. It picks a SQLiteParameter constructor by matching a Type array
 * through reflection and pairs it with the parameter's current property values. Parameters that
 * differ from the plain defaults get the long constructors, and simpler ones get the shortest
 * signature that still carries every non-default property. Any other destination type, or a
 * constructor that reflection cannot find, falls back to the base converter.
 */
using System;
using System.Data;
using System.Globalization;

namespace Devart.Data.SQLite
{
  /// <summary>
  /// Each field's value matches its own name except MetaDataCollections, whose value spells
  /// "Metadata" with a lower-case d. The fields are static readonly strings rather than constants,
  /// so they are read at run time instead of being copied into callers.
  /// </summary>
  internal class MetaDataNames
  {
    public static readonly string MetaDataCollections = "MetadataCollections";
    public static readonly string DataSourceInformation = "DataSourceInformation";
    public static readonly string DataTypes = "DataTypes";
    public static readonly string Catalogs = "Catalogs";
    public static readonly string Tables = "Tables";
    public static readonly string Columns = "Columns";
    public static readonly string SSISColumns = "SSISColumns";
    public static readonly string Indexes = "Indexes";
    public static readonly string IndexColumns = "IndexColumns";
    public static readonly string Views = "Views";
    public static readonly string ViewColumns = "ViewColumns";
    public static readonly string ForeignKeys = "ForeignKeys";
    public static readonly string ForeignKeyColumns = "ForeignKeyColumns";
    public static readonly string ReservedWords = "ReservedWords";
    public static readonly string Restrictions = "Restrictions";
    public static readonly string PrimaryKeys = "PrimaryKeys";
    public static readonly string UniqueKeys = "UniqueKeys";
    public static readonly string Triggers = "Triggers";
    public static readonly string UserDefinedFunctions = "UserDefinedFunctions";
  }

  /// <summary>
  /// ExpandableObjectConverter supplies the expandable property behaviour, and this class adds the
  /// InstanceDescriptor conversion on top of it.
  /// </summary>
  internal class SQLiteParameterConverter : System.ComponentModel.ExpandableObjectConverter
  {
    /// <summary>
    /// Reports InstanceDescriptor as convertible so that serializers will call ConvertTo for it;
    /// every other destination type is left to the base converter.
    /// </summary>
    public override bool CanConvertTo(System.ComponentModel.ITypeDescriptorContext context, Type destinationType)
    {
      if (destinationType == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor))
        return true;
      return base.CanConvertTo(context, destinationType);
    }

    /// <summary>
    /// Walks a fixed chain of cases from the fullest constructor to the shortest, so the first
    /// matching case decides the emitted call. In the two long forms, Output and ReturnValue
    /// parameters always get null in place of their value.
    /// </summary>
    public override object ConvertTo(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
    {
      // A null destination is rejected before any type comparison, with the message text looked up
      // by key.
      if (destinationType == null)
        throw new ArgumentException(Devart.Common.Devart.Data.SQLite1141465.ErrorMessages.a("Invalid_Dest_Type"));
      if (destinationType == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor))
      {
        if (value is SQLiteParameter)
        {
          Devart.Data.SQLite.SQLiteParameter param = (Devart.Data.SQLite.SQLiteParameter)value;

          // SourceColumnNullMapping has no slot in the shorter constructors, so a parameter with
          // it set always takes the eleven-argument form.
          if (param.SourceColumnNullMapping)
          {
            // The order of these types must match the argument array below position by position;
            // Precision and Scale are both passed as byte.
            Type[] types = new Type[]{ typeof(string),
                                       typeof(Devart.Data.SQLite.SQLiteType),
                                       typeof(int),
                                       typeof(System.Data.ParameterDirection),
                                       typeof(bool),
                                       typeof(byte),
                                       typeof(byte),
                                       typeof(string),
                                       typeof(DataRowVersion),
                                       typeof(bool),
                                       typeof(object)
                                     };
            // GetConstructor returns null when no public constructor has exactly this signature.
            // In that case no descriptor is built here, and control drops to base.ConvertTo at the
            // end.
            System.Reflection.ConstructorInfo constInfo = typeof(SQLiteParameter).GetConstructor(types);
            if (constInfo != null)
              return new System.ComponentModel.Design.Serialization.InstanceDescriptor(constInfo, new object[]{ param.ParameterName,
                                                                                                                param.GetSQLiteType(),
                                                                                                                param.Size,
                                                                                                                param.Direction,
                                                                                                                param.IsNullable,
                                                                                                                param.Precision,
                                                                                                                param.Scale,
                                                                                                                param.SourceColumn,
                                                                                                                param.SourceVersion,
                                                                                                                param.SourceColumnNullMapping,
                                                                                                                param.Direction == ParameterDirection.Output || param.Direction == ParameterDirection.ReturnValue ? null : param.Value});
          }
          else
          {
            // The negated test is true when any property differs from the simple form. That means
            // SourceVersion not Current, a nonzero Scale or Precision, IsNullable false, or a
            // direction other than Input. It also covers a non-null Value combined with a non-Text
            // type, a non-empty SourceColumn or a nonzero Size. Any such parameter gets the
            // ten-argument form; for example, Direction Output with everything else plain fails
            // the Input check and takes the long form.
            if (!((param.SourceVersion == DataRowVersion.Current) && 
                (param.Scale == 0) && (param.Precision == 0) && param.IsNullable && (param.Direction == ParameterDirection.Input) &&
                ((param.Value == null) || (param.GetSQLiteType() == SQLiteType.Text)) &&
                ((param.SourceColumn == string.Empty) || (param.Value == null)) &&
                ((param.Size == 0) || (param.Value == null))))
            {
              // Same signature as the eleven-argument form, without the SourceColumnNullMapping
              // flag.
              Type[] types = new Type[]{ typeof(string),
                                         typeof(Devart.Data.SQLite.SQLiteType),
                                         typeof(int),
                                         typeof(System.Data.ParameterDirection),
                                         typeof(bool),
                                         typeof(byte),
                                         typeof(byte),
                                         typeof(string),
                                         typeof(DataRowVersion),
                                         typeof(object)
                                       };
              System.Reflection.ConstructorInfo constInfo = typeof(SQLiteParameter).GetConstructor(types);
              if (constInfo != null)
                return new System.ComponentModel.Design.Serialization.InstanceDescriptor(constInfo, new object[]{ param.ParameterName,
                                                                                                                  param.GetSQLiteType(),
                                                                                                                  param.Size,
                                                                                                                  param.Direction,
                                                                                                                  param.IsNullable,
                                                                                                                  param.Precision,
                                                                                                                  param.Scale,
                                                                                                                  param.SourceColumn,
                                                                                                                  param.SourceVersion,
                                                                                                                  param.Direction == ParameterDirection.Output || param.Direction == ParameterDirection.ReturnValue ? null : param.Value});
            }
            else if (param.SourceColumn != string.Empty)
            {
              // Reached only when every property is plain and Value is null, because a non-empty
              // SourceColumn passes the earlier test only with a null Value; the value is
              // therefore not emitted.
              Type[] types = new Type[]{ typeof(string),
                                         typeof(Devart.Data.SQLite.SQLiteType),
                                         typeof(int),
                                         typeof(string)
                                       };
              System.Reflection.ConstructorInfo constInfo = typeof(SQLiteParameter).GetConstructor(types);
              if (constInfo != null)
                return new System.ComponentModel.Design.Serialization.InstanceDescriptor(constInfo, new object[]{ param.ParameterName,
                                                                                                                  param.GetSQLiteType(),
                                                                                                                  param.Size,
                                                                                                                  param.SourceColumn});
            }
            else
              if (param.Size != 0)
              {
                // Reached with an empty SourceColumn and a nonzero Size, which likewise implies a
                // null Value. Example: a parameter named "p" with Size 10 and a null Value emits
                // new SQLiteParameter("p", type, 10).
                Type[] types = new Type[]{ typeof(string),
                                           typeof(Devart.Data.SQLite.SQLiteType),
                                           typeof(int)
                                         };
                System.Reflection.ConstructorInfo constInfo = typeof(SQLiteParameter).GetConstructor(types);
                if (constInfo != null)
                  return new System.ComponentModel.Design.Serialization.InstanceDescriptor(constInfo, new object[]{ param.ParameterName,
                                                                                                                    param.GetSQLiteType(),
                                                                                                                    param.Size});
              }
              else
                if (param.GetSQLiteType() != Devart.Data.SQLite.SQLiteType.Text)
                {
                  // Here SourceColumn is empty and Size is zero; a non-Text type means Value must
                  // be null, so the name and type suffice.
                  Type[] types = new Type[]{ typeof(string),
                                             typeof(Devart.Data.SQLite.SQLiteType)
                                           };
                  System.Reflection.ConstructorInfo constInfo = typeof(SQLiteParameter).GetConstructor(types);
                  if (constInfo != null)
                    return new System.ComponentModel.Design.Serialization.InstanceDescriptor(constInfo, new object[]{ param.ParameterName,
                                                                                                                      param.GetSQLiteType()});
                }
                else
                {
                  // Only Text parameters with an empty SourceColumn and zero Size arrive here, and
                  // they may have any Value. The type is not passed, and a null Value is emitted
                  // as string.Empty.
                  Type[] types = new Type[]{ typeof(string),
                                             typeof(object)
                                           };
                  System.Reflection.ConstructorInfo constInfo = typeof(SQLiteParameter).GetConstructor(types);
                  if (constInfo != null)
                    return new System.ComponentModel.Design.Serialization.InstanceDescriptor(constInfo, new object[]{param.ParameterName,
                                                                                                                       param.Value == null ? string.Empty : param.Value});
                }
          }
        }
      }

      // Covers non-descriptor destinations, values that are not SQLiteParameter, and each case
      // whose constructor lookup returned null.
      return base.ConvertTo(context, culture, value, destinationType);
    }
  }
}
