/*
 * Describes a field as a diagram model: name, column type, filter text, selection and key kind,
 * plus cloning, comparing and copying onto another field model.
 */
using Devart.Diagram;

namespace Devart.SytaTor.QueryBuilder
{
    #region Enums

    public enum KeyType
    {
        None,
        Primary,
        Foreign
    }

    #endregion

    #region IFieldModel

    public interface IFieldModel : IModel
    {
        bool IsSpecial { get;}

        string Name { get; set;}

        string ColumnType { get; set;}

        string Filter { get; set;}

        bool HasCheck { get;}

        bool Selected { get; set;}

        KeyType KeyType { get; set;}

        IFieldModel Clone();

        bool IsEqual(IFieldModel field);

        void AssignTo(IFieldModel field);
    }

    #endregion
}
