/*
 * A typed parameter collection owned by one SQLiteCommand, or by none for the temporary collection
 * RewriteSql builds. The add, insert and replace paths mark the parameter with this collection
 * through SetCollection, and the remove and clear paths set it back to null. CheckCommand asks the
 * owning command to rebind, which refreshes its list of bound parameters.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Collections;
using System.ComponentModel;
using System.Reflection;

using Devart.Common;
using Devart.Common.Devart.Data.SQLite1141465;

namespace Devart.Data.SQLite
{

    /// <include file='doc/include/SQLiteParameterCollection.xml' path='doc/class[@name="SQLiteParameterCollection"]/*' />
    [DefaultMemberAttribute("Item")]
    [ListBindable(false)]
    class SQLiteParameterCollection : DBParameterCollection, IList, ICollection, IEnumerable
    {
        /// <summary>
        /// Null for the temporary collection RewriteSql creates, in which case CheckCommand does
        /// nothing.
        /// </summary>
        internal SQLiteCommand command;

        internal SQLiteParameterCollection(SQLiteCommand command) : base() {
            this.command = command;
        }

        public SQLiteParameter AddParameter(String parameterName, SQLiteType dbType)
        {
            return AddParameter(new SQLiteParameter(parameterName, dbType));
        }

        public SQLiteParameter AddParameter(string parameterName, SQLiteType dbType, int size)
        {
            return AddParameter(new SQLiteParameter(parameterName, dbType, size));
        }

        public SQLiteParameter AddParameter(string parameterName, SQLiteType dbType, int size, string sourceColumn)
        {
            return AddParameter(new SQLiteParameter(parameterName, dbType, size, sourceColumn));
        }

        public SQLiteParameter AddParameter(string parameterName, object value)
        {
            return AddParameter(new SQLiteParameter(parameterName, value));
        }

        /// <summary>
        /// Adds the parameter to the collection.
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        public SQLiteParameter AddParameter(SQLiteParameter parameter)
        {
            // Adds through the base first and sets the owner only after the add returns.
            base.Add(parameter);
            parameter.SetCollection(this);
            return parameter;
        }

        /// <summary>
        /// Adds the parameter to the collection.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public override int Add(object value) {
            int index = base.Add(value);
            GetParameterAt(index).SetCollection(this);
            return index;
        }

        /// <summary>
        /// Adds the parameters to the collection.
        /// </summary>
        public override void AddRange(Array values) {
            base.AddRange(values);
            // Walks the last values.Length entries from the end, which are the ones the base
            // appended. For example, three parameters plus a range of two gives Count 5, so i runs
            // 4 then 3.
            for (int i = Count - 1; i >= Count - values.Length; i--) {
                GetParameterAt(i).SetCollection(this);
            }
        }

        /// <summary>
        /// Replaces the parameter at the given index.
        /// </summary>
        /// <param name="index"></param>
        /// <param name="value"></param>
        protected override void SetParameter(int index, DbParameter value)
        {
            // The new parameter is re-owned after the base replacement.
            base.SetParameter(index ,value);
            ((SQLiteParameter)value).SetCollection(this);
        }

        /// <summary>
        /// Checks that the value is a parameter of this provider.
        /// </summary>
        /// <param name="value"></param>
        protected override void CheckParameterType(object value)
        {
            // Rejects null and any non-SQLiteParameter with ArgumentException, built from resource
            // message templates.
            if (value == null)
                throw new ArgumentException(String.Format(ErrorMessages.GetString("ParameterNull"), typeof(SQLiteParameter).ToString()));

            if (!(value is SQLiteParameter))
                throw new ArgumentException(String.Format(ErrorMessages.GetString("InvalidParameterType"), typeof(SQLiteParameter).ToString()));
        }

        public SQLiteParameter GetParameterAt(int index)
        {
            return (SQLiteParameter)GetParameter(index);
        }

        public void SetParameterAt(int index, SQLiteParameter value)
        {
            SetParameter(index, value);
        }

        public SQLiteParameter GetParameterByName(string parameterName)
        {
            return (SQLiteParameter)GetParameter(parameterName);
        }

        public void SetParameterByName(string parameterName, SQLiteParameter value)
        {
            SetParameter(parameterName, value);
        }

        public override void Insert(int index, object value) {
            base.Insert(index, value);
            GetParameterAt(index).SetCollection(this);
        }

        public override void Remove(object value) {
            // base.Remove runs first, and the owner is cleared only when the value is a
            // SQLiteParameter.
            base.Remove(value);
            SQLiteParameter sqliteValue = value as SQLiteParameter;
            if (sqliteValue != null)
                sqliteValue.SetCollection(null);
        }

        public override void RemoveAt(int index) {
            // The owner is cleared before removal, while the index still points at the parameter.
            GetParameterAt(index).SetCollection(null);
            base.RemoveAt(index);
        }

        public override void RemoveAt(string parameterName) {
            // Resolves the name to an index and reuses the index overload, so the owner is cleared
            // the same way.
            RemoveAt(IndexOfInternal(parameterName));
        }

        public override void Clear() {
            // Detaches every parameter before the base empties the list.
            for (int i = 0; i < Count; i++) {
                GetParameterAt(i).SetCollection(null);
            }
            base.Clear();
        }

        public SQLiteParameter AddParameterValue(string parameterName, object value) {
            // Same as AddParameter with a name and a value.
            return AddParameter(new SQLiteParameter(parameterName, value));
        }

        /// <summary>
        /// Gets the type of the parameters in the collection.
        /// </summary>
        protected override Type ParameterType
        {
            get { return typeof(SQLiteParameter); }
        }

        protected override DBCommand Command {
            get { return command; }
        }

        protected override void CheckCommand() {
            // A null command, as in the temporary collection, skips the rebind.
            if (command != null)
                command.RebindParameters();
        }

    }
}
