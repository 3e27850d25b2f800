/*
 * Pairs one IDbObject with a collection of Expression items. The object can be read and replaced
 * through GetDbObject and SetDbObject. The collection reference is set only by the constructor and
 * exposed without a setter.
 */
using System.Collections.Generic;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor;
using System.Collections;
using Devart.SytaTor.LanguageService.StatementExpressions;

namespace DbObjectSources
{
    internal class DbObjectScope
    {
        #region Fields

        private IDbObject table;
        ICollection<Expression> tables;
        
        #endregion

        #region Constructors

        public DbObjectScope(IDbObject table, ICollection<Expression> tables) 
        {
            this.table = table;
            this.tables = tables;
        }

        #endregion

        #region Properties

        public IDbObject GetDbObject()
        {
            return this.table;
        }

        public void SetDbObject(IDbObject value)
        {
            this.table = value;
        }

        /// <summary>
        /// Returns the stored reference itself, so a caller can still add or remove items through
        /// it.
        /// </summary>
        public ICollection<Expression> Tables
        {
            get { return this.tables; }
        }

        #endregion

    }
}
