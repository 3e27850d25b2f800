/*
 * Classifies a set of objects by whether they span more than one database, schema or table,
 * checking those levels in that order and returning the first kind of difference it finds.
 */
using Devart.SytaTor.SqlServer.Profiler.Models;

namespace Devart.SytaTor.SqlServer.Profiler
{
    public class OperationsUtils
    {
        #region DetermineHasManyObjects
        
        /// <summary>
        /// At each level, the first object with a non-null value becomes the reference, and every
        /// later non-null value is compared with it using !=; nulls are skipped. Example: databases
        /// A, null, A with schemas x, y returns hasManySchemas. An empty array returns OneObject.
        /// </summary>
        internal static ManyObjectsState DetermineHasManyObjects(IObjectType[] objects)
        {
            //One Database:
            for (int i = 0; i < objects.Length; i++)
            {
                if (objects[i].Database != null)
                {
                    for (int j = i + 1; j < objects.Length; j++)
                    {
                        if (objects[j].Database != null && objects[j].Database != objects[i].Database)
                            return ManyObjectsState.HasManyDatabases;
                    }
                    // Only the first non-null entry serves as the reference, so the outer loop
                    // stops after one pass.
                    break;
                }                
            }

            //One Schema:
            for (int i = 0; i < objects.Length; i++)
            {
                if (objects[i].Schema != null)
                {
                    for (int j = i + 1; j < objects.Length; j++)
                    {
                        if (objects[j].Schema != null && objects[j].Schema != objects[i].Schema)
                            return ManyObjectsState.hasManySchemas;
                    }
                    break;
                }
            }

            //One Table:
            for (int i = 0; i < objects.Length; i++)
            {
                if (objects[i].Table != null)
                {
                    for (int j = i + 1; j < objects.Length; j++)
                    {
                        if (objects[j].Table != null && objects[j].Table != objects[i].Table)
                            return ManyObjectsState.HasManyTables;
                    }
                    break;
                }
            }

            return ManyObjectsState.OneObject;
        }
        #endregion
    }
}
