/*
 * Supplies the SQL Server provider's default connection categories. There are four, each with a
 * fixed id, a localized name, a shape and a color. The base class receives the SQL provider id and
 * calls CreateDefaultCategories to get them.
 */
namespace Devart.SytaTor.SqlServer
{
    using System;
    using System.Drawing;
    using System.Data.Sql;
    using System.Windows.Forms;
    using System.Collections;
    using System.ComponentModel;
    using System.Collections.Generic;
    using Devart.Shell;
    using Devart.Shell.Common;
    using Devart.Shell.Common.Category;
    using Devart.Shell.Options;
    using Devart.SytaTor;

    class SqlServerCategoryProvider : SytaTorCategoryProvider
    {
        /// <summary>
        /// These ids are passed as the identity of each default category, so they must stay the
        /// same for the categories to be recognized.
        /// </summary>
        Guid developmentId = new Guid("{E48BAE52-25BC-4AF0-BD93-C5CFC0C5AED1}");
        Guid productionId = new Guid("{E48BAE52-25BC-4AF0-BD93-C5CFC0C5AED2}");
        Guid sandboxId = new Guid("{E48BAE52-25BC-4AF0-BD93-C5CFC0C5AED3}");
        Guid testId = new Guid("{E48BAE52-25BC-4AF0-BD93-C5CFC0C5AED4}");

        public SqlServerCategoryProvider()
            : base(Devart.Shell.Constants.SqlProviderId)
        {
        }

        protected override IList<ICategory> CreateDefaultCategories()
        {
            // Each call builds a new list of new Category objects, so callers can change it
            // without affecting later calls.
            List<ICategory> defaultCategories = new List<ICategory>();
            defaultCategories.Add(new Category(developmentId, ProviderSR.CategoryDevelopment, CategoryShape.Circle, Color.LimeGreen));
            defaultCategories.Add(new Category(productionId, ProviderSR.CategoryProduction, CategoryShape.Triangle, Color.Tomato));
            defaultCategories.Add(new Category(sandboxId, ProviderSR.CategorySandbox, CategoryShape.Square, Color.DodgerBlue));
            defaultCategories.Add(new Category(testId, ProviderSR.CategoryTest, CategoryShape.Diamond, Color.Orange));
            return defaultCategories;
        }
    }
}
