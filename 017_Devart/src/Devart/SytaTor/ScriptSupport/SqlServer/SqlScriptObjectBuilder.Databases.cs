/*
 * Turns parsed SQL Server script clauses into model settings for databases, filegroups, database
 * files and event notifications. Each Set...Property method gets a property name and a parameters
 * array. Element 1 holds the clause value and element 2 a second value where the clause has one;
 * element 0 is never read here. The filegroup, file and notification setters work on whatever
 * GetCurrentObject returns, while the database setter is handed its model. The Close methods run
 * as an object ends: a primary filegroup without a file gets a default one, files and their
 * filegroups are linked both ways, and the fulltext flag is deferred to an alter action.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using System.IO;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.Script;
using Devart.SytaTor.DbObjectModels.SqlServer;

namespace Devart.SytaTor.ScriptSupport.SqlServer
{
    public sealed partial class SqlScriptObjectBuilder : ScriptObjectBuilder
    {
        /// <summary>
        /// Property names with no matching case fall through silently. Flag values arrive already
        /// typed as bool, but numbers arrive as strings and go through int.Parse, which throws on
        /// text that is not a number. Several cases write the same property, so when a script
        /// repeats or mixes clauses, the clause applied last decides the value.
        /// </summary>
        private void SetDatabaseProperty(SqlDatabaseModel database, string propertyName, object[] parameters)
        {
            switch (propertyName)
            {
                // The containment clause only switches the flag on; whatever value the parameters
                // carry is not read.
                case "Containment" : database.Containment = true; break;
                case "Collate":
                    database.CollationName = (string)parameters[1];
                    break;               
                case "DbChaining" :
                    database.IsDbChaining = (bool)parameters[1]; break;
                case "Trustworthy" :
                    database.IsTrustworthy = (bool)parameters[1]; break;
                case "DefaultFulltextLanguage":
                    database.DefaultFulltextLanguage = NameConverter.ClearStringQuotes((string)parameters[1]); break;
                case "DefaultLanguage":
                    database.DefaultLanguage = NameConverter.ClearStringQuotes((string)parameters[1]); break;
                case "NestedTriggers" :
                    database.NestedTriggers = (bool)parameters[1]; break;
                case "TransformNoiseWords" :
                    database.TransformNoiseWords = (bool)parameters[1]; break;
                case "TwoDigitYearCutoff":
                    database.TwoDigitYearCutoff = int.Parse((string)parameters[1]); break;
                case "NonTransactedAccess":
                    database.NonTransactedAccess = ParseUtils.ParseNonTransactedAccess((string)parameters[1]); break;
                case "DirectoryName" :
                    // The value is unquoted first and then checked for the null keyword, so NULL
                    // stores a null reference while any other directory text is kept as given.
                    database.DirectoryName = ParseNullString(NameConverter.ClearStringQuotes((string)parameters[1])); break;
                case "AzureDatabaseMaxSize" :
                    // ParseSize returns null for an empty value, and reading .Value on that null
                    // throws, so this clause needs a size.
                    database.MaxSize = ParseSize((string)parameters[1], (string)parameters[2]).Value; break;
                case "Edition" :
                    database.Edition = NameConverter.ClearStringQuotes((string)parameters[1]); break;
                case "ServiceObjective" :
                    database.ServiceObjective = NameConverter.ClearStringQuotes((string)parameters[1]); break;
                case "IsAttach" :
                    database.IsAttach = true; break;
                case "AttachRebuildLog" :
                    database.IsRebuildLog = true; break;
                case "EnableBroker" :
                    database.IsBrokerEnabled = true; break;
                case "NewBroker" :
                    database.IsNewBroker = true; break;
                case "ErrorBrokerConversations" :
                    database.ErrorBrokerConversations = true; break;
                case "IsSnapshot" :
                    database.IsSnapshot = true;
                    // The source database name is recorded as a reference described as
                    // "SourceDatabase" with an empty text span. CopyOf builds the same kind of
                    // reference from a list of name parts instead of a single string.
                    database.AddReference(CreateReference((string)parameters[1], Shell.TextSpan.Empty, DbObjectType.Database, "SourceDatabase"));
                    break;
                case "CopyOf" :
                    database.AddReference(CreateReference((IList<string>)parameters[1], Shell.TextSpan.Empty, DbObjectType.Database, "SourceDatabase"));
                    break;
                case "AutoClose" :
                    database.IsAutoClose = (bool)parameters[1]; break;
                case "AutoShrink" :
                    database.IsAutoShrink = (bool)parameters[1]; break;
                case "AutoUpdateStatistics" :
                    database.IsAutoUpdateStats = (bool)parameters[1]; break;
                case "AutoUpdateStatisticsAsync" :
                    database.IsAutoUpdateStatsAsync = (bool)parameters[1]; break;
                case "AutoCreateStatistics" :
                    database.IsAutoCreateStats = (bool)parameters[1];
                    // This clause carries two flags: the on/off state in element 1 and the
                    // incremental setting in element 2.
                    database.IsAutoCreateStatsInc = (bool)parameters[2]; break;
                case "ChangeTracking" :
                    database.IsChangeTracking = (bool)parameters[1]; break;
                case "AutoCleanup" :
                    database.IsAutoCleanup = (bool)parameters[1]; break;
                case "ChangeRetention" :
                    database.RetentionPeriod = int.Parse((string)parameters[1]);
                    database.RetentionPeriodUnits = ParseUtils.ParseRetentionPeriodUnits((string)parameters[2]);
                    break;
                case "CursorCloseOnCommit" :
                    database.IsCursorCloseOnCommit = (bool)parameters[1]; break;
                case "CursorDefault" :
                    // Only the word local, in any letter case, sets the flag; GLOBAL or any other
                    // word clears it.
                    database.IsCursorDefaultLocal = string.Equals((string)parameters[1], "local", StringComparison.InvariantCultureIgnoreCase); break;
                case "DateCorrelationOptimization" :
                    database.IsDateCorrelation = (bool)parameters[1]; break;
                case "Encryption" :
                    database.IsEncrypted = (bool)parameters[1]; break;
                case "DatabaseState" :
                    // EMERGENCY sets IsEmergency and leaves IsOffline untouched. Any other state
                    // sets IsOffline only when it is OFFLINE, so ONLINE clears it; IsEmergency is
                    // never cleared here.
                    if (string.Equals((string)parameters[1], "emergency", StringComparison.InvariantCultureIgnoreCase))
                        database.IsEmergency = true;
                    else
                        database.IsOffline = string.Equals((string)parameters[1], "offline", StringComparison.InvariantCultureIgnoreCase);
                    break;
                case "DatabaseUpdate" :
                    // READ_ONLY gives true; READ_WRITE or any other word gives false.
                    database.IsReadOnly = string.Equals((string)parameters[1], "read_only", StringComparison.InvariantCultureIgnoreCase); break;
                case "DatabaseUserAccess" :
                    database.UserAccess = ParseUtils.ParseUserAccess((string)parameters[1]); break;
                case "DelayedDurability" :
                    database.DelayedDurability = ParseDatabaseDurability((string)parameters[1]); break;
                case "Parameterization" :
                    database.IsParameterizationForced = string.Equals((string)parameters[1], "forced", StringComparison.InvariantCultureIgnoreCase); break;
                case "Recovery":
                    database.Recovery = (string)parameters[1]; break;
                case "TornPageDetection" :
                    // A false value leaves PageVerify as it was rather than resetting it, so this
                    // clause only ever picks torn-page detection.
                    if ((bool)parameters[1])
                        database.PageVerify = PageVerification.TornPageDetection;
                    break;
                case "PageVerify" :
                    database.PageVerify = ParseUtils.ParsePageVerify((string)parameters[1]);
                    break;
                case "TargetRecoveryTime":
                    database.TargetRecoveryTime = int.Parse((string)parameters[1]);
                    // For example, ("60", "SECONDS") stores 60 with the Seconds unit; any other
                    // unit word, including a misspelt one, becomes Minutes.
                    database.TargetRecoveryTimeUnits = ParseRecoveryTimeUnits((string)parameters[2]);
                    break;
                case "DisableBroker" :
                    // This clears the flag that EnableBroker sets, so whichever of the two clauses
                    // comes later wins.
                    database.IsBrokerEnabled = false; break;
                case "HonorBrokerPriority" :
                    database.IsHonorBrokerPriority = (bool)parameters[1]; break;
                case "AllowSnapshotIsolation" :
                    database.IsSnapshotIsolation = (bool)parameters[1]; break;
                case "ReadCommittedSnapshot" :
                    database.IsReadCommitedSnapshot = (bool)parameters[1]; break;
                case "MemoryOptimizedElevateToSnapshot" :
                    database.MemoryElevateToSnapshot = (bool)parameters[1]; break;
                case "CompatibilityLevel" :
                    database.CompatibilityLevel = int.Parse((string)parameters[1]); break;
                case "AnsiNullDefault" :
                    database.IsAnsiNullDefault = (bool)parameters[1]; break;
                case "AnsiNulls" :
                    database.IsAnsiNulls = (bool)parameters[1]; break;
                case "AnsiPadding" :
                    database.IsAnsiPadding = (bool)parameters[1]; break;
                case "AnsiWarnings" :
                    database.IsAnsiWarnings = (bool)parameters[1]; break;
                case "Arithabort" :
                    database.IsArithabort = (bool)parameters[1]; break;
                case "ConcatNullYieldsNull" :
                    database.IsConcatNullYieldsNull = (bool)parameters[1]; break;
                case "NumericRoundabort" :
                    database.IsNumericRoundabort = (bool)parameters[1]; break;
                case "QuotedIdentifier" :
                    database.IsQuotedIdentifier = (bool)parameters[1]; break;
                case "RecursiveTriggers" :
                    database.IsRecursiveTriggers = (bool)parameters[1]; break;
                case "RollbackAfter" :
                    // RollbackAfter, RollbackImmediate and NoWait all write Terminate, but only
                    // RollbackAfter writes TerminateAfter. A later RollbackImmediate therefore
                    // keeps the earlier count.
                    database.Terminate = TransactionTerminate.RollbackAfter;
                    database.TerminateAfter = int.Parse((string)parameters[1]);
                    break;
                case "RollbackImmediate" :
                    database.Terminate = TransactionTerminate.RollbackImmediate; break;
                case "NoWait" :
                    database.Terminate = TransactionTerminate.NoWait; break;
                case "MaxDop":
                    // The scoped options hand the raw value, a converter and the element 2 flag to
                    // ParseScopedOption. MaxDop converts with int.Parse, while the on/off options
                    // below convert with ParseSwithToBool.
                    database.MaxDop.ParseScopedOption((string)parameters[1], int.Parse, (bool)parameters[2]); break;
                case "LegacyCardinalityEstimation":
                    database.LegacyCardinalityEstimation.ParseScopedOption((string)parameters[1], ParseSwithToBool, (bool)parameters[2]); break;
                case "ParameterSniffing":
                    database.ParameterSniffing.ParseScopedOption((string)parameters[1], ParseSwithToBool, (bool)parameters[2]); break;
                case "QueryOptimizerHotfixes":
                    database.QueryOptimizerHotfixes.ParseScopedOption((string)parameters[1], ParseSwithToBool, (bool)parameters[2]); break;
                case "QueryStoreEnabled":
                    // Query store clauses write to the nested QueryStore object instead of to the
                    // database itself.
                    database.QueryStore.Enabled = (bool)parameters[1]; break;
                case "OperationMode" :
                    database.QueryStore.Operation = ParseUtils.ParseOperationMode((string)parameters[1]); break;
                case "StaleQueryThreshold" :
                    database.QueryStore.StaleQueryThreshold = int.Parse((string)parameters[1]); break;
                case "DataFlushInterval" :
                    database.QueryStore.DataFlushInterval = int.Parse((string)parameters[1]); break;
                case "MaxStorageSize" :
                    database.QueryStore.MaxStorageSize = int.Parse((string)parameters[1]); break;
                case "IntervalLength" :
                    database.QueryStore.IntervalLength = int.Parse((string)parameters[1]); break;
                case "SizeBasedCleanup" :
                    database.QueryStore.SizeBasedCleanupMode = ParseUtils.ParseSizeBasedCleanup((string)parameters[1]); break;
                case "QueryCapture" :
                    database.QueryStore.QueryCapture = ParseUtils.ParseQueryCaptureMode((string)parameters[1]); break;
                case "MaxPlansPerQuery" :
                    database.QueryStore.MaxPlans = int.Parse((string)parameters[1]);
                    break;
            }
        }

        /// <summary>
        /// Only ON, in any letter case, gives true; OFF, any other word, or null gives false.
        /// </summary>
        private bool ParseSwithToBool(string value)
        {
            if (string.Equals(value, "on", StringComparison.InvariantCultureIgnoreCase))
                return true;
            return false;
        }

        /// <summary>
        /// Any value other than seconds, null included, is read as minutes.
        /// </summary>
        private RecoveryTimeUnit ParseRecoveryTimeUnits(string value)
        {
            if (string.Equals(value, "seconds", StringComparison.InvariantCultureIgnoreCase))
                return RecoveryTimeUnit.Seconds;
            return RecoveryTimeUnit.Minutes;
        }

        /// <summary>
        /// For example, FORCED gives Forced and Allowed gives Allowed; DISABLED or any word not
        /// matched gives Disabled.
        /// </summary>
        private DatabaseTransactionDurability ParseDatabaseDurability(string value)
        {
            if (string.Equals(value, "forced", StringComparison.InvariantCultureIgnoreCase))
                return DatabaseTransactionDurability.Forced;
            if (string.Equals(value, "allowed", StringComparison.InvariantCultureIgnoreCase))
                return DatabaseTransactionDurability.Allowed;
            return DatabaseTransactionDurability.Disabled;
        }

        private void SetFilegroupProperty(string propertyName, object[] parameters)
        {
            // The current object must be a filegroup model; unknown property names leave it
            // unchanged.
            var fileGroup = GetCurrentObject<SqlDbFileGroupModel>();

            switch (propertyName)
            {
                case "IsDefault":
                    fileGroup.IsDefault = (bool)parameters[1]; break;
                case "FileGroupType":
                    fileGroup.FileGroupType = ParseFileGroupType((string)parameters[1]);
                    break;
            }
        }

        private void SetDbFileProperty(string propertyName, object[] parameters)
        {
            // The current object must be a database file model.
            var fileMode = GetCurrentObject<SqlDbFileModel>();

            switch (propertyName)
            {
                case "IsPrimary":
                    fileMode.IsPrimary = (bool)parameters[1]; break;
                case "FileName":
                    fileMode.FileName = NameConverter.ClearStringQuotes((string)parameters[1]); break;
                case "Size":
                    fileMode.Size = ParseSize((string)parameters[1], (string)parameters[2]).Value; break;
                case "MaxSize":
                    // MaxSize keeps the nullable result, so an empty size stores null. Size and
                    // Filegrowth read .Value and so need a value.
                    fileMode.MaxSize = ParseSize((string)parameters[1], (string)parameters[2]);
                    break;
                case "Filegrowth":
                    fileMode.Filegrowth = ParseSize((string)parameters[1], (string)parameters[2]).Value;
                    break;
            }
        }

        private string ParseNullString(string value)
        {
            // The null keyword in any letter case becomes a null reference; any other text is
            // returned unchanged.
            return string.Equals(value, "null", StringComparison.InvariantCultureIgnoreCase) ? null : value;
        }

        private SqlDbFileGroupType ParseFileGroupType(string value)
        {
            // MEMORY_OPTIMIZED_DATA maps to In_Memory and FILESTREAM to FileStream. Every other
            // word gives None, and a null value throws at ToLower.
            switch (value.ToLower())
            {
                case "memory_optimized_data":
                    return SqlDbFileGroupType.In_Memory;
                case "filestream":
                    return SqlDbFileGroupType.FileStream;
                default:
                    return SqlDbFileGroupType.None;
            }
        }

        /// <summary>
        /// A worked example: ("10", "MB") builds UnitByte(10) and sets its unit to Mb, while ("25",
        /// "%") gives the Pers unit. A null or empty value returns null, and a value that is not a
        /// number makes long.Parse throw.
        /// </summary>
        private UnitByte? ParseSize(string value, string prefix)
        {
            if (string.IsNullOrEmpty(value))           
                return null;
            var size = new UnitByte(long.Parse(value));
            if (!string.IsNullOrEmpty(prefix))
            {
                // The switch starts from the unit the constructor assigned, so an unrecognised
                // prefix leaves that unit as it is.
                var unit = size.Unit;
                switch (prefix.ToLower())
                {
                    case "b":
                        unit = BinaryPrefixes.None; break;
                    case "kb":
                        unit = BinaryPrefixes.Kb; break;
                    case "mb":
                        unit = BinaryPrefixes.Mb; break;
                    case "gb":
                        unit = BinaryPrefixes.Gb; break;
                    case "tb":
                        unit = BinaryPrefixes.Tb; break;
                    case "%":
                        unit = BinaryPrefixes.Pers; break;
                }
                size.Unit = unit;
            }
            return size;
        }

        private void CloseFileGroup(IDbObjectModel fileGroup)
        {
            // Nothing is added unless the filegroup is primary and has no "DbFile" reference yet.
            // CloseDbFile adds that reference as each file closes, so files written out in the
            // script stop a default file being added.
            if (!((SqlDbFileGroupModel)fileGroup).IsPrimary || fileGroup.References.Any(r => r.Type == DbObjectType.DatabaseFile && r.Description == "DbFile"))
                return;

            // The object one level below the current filegroup is read as the database that owns
            // it.
            var database = Peek<SqlDatabaseModel>(1);

            // CreateDbObject makes the new file the current object, which is why GetCurrentObject
            // returns it on the next line.
            CreateDbObject("DatabaseFile");
            var dbFile = GetCurrentObject<SqlDbFileModel>();
            dbFile.Name = database.Name;
            // Characters not allowed in file names are replaced with underscores, and two such
            // characters in a row give two underscores. For example, a database named a/b gets the
            // file name a_b.mdf.
            dbFile.FileName = string.Join("_", database.Name.Split(Path.GetInvalidFileNameChars())) + ".mdf";
            // The added file starts at 5 MB and grows by 1 MB at a time.
            dbFile.Size = new UnitByte(5, BinaryPrefixes.Mb);
            dbFile.Filegrowth = new UnitByte(1, BinaryPrefixes.Mb);
            dbFile.IsPrimary = true;

            // Calling CloseDbFile gives the added file the same two-way filegroup links as a file
            // written out in the script.
            CloseDbFile(dbFile);
        }

        private void CloseDbFile(IDbObjectModel dbFile)
        {
            // The object one level below the file is checked first; when it is missing or is not a
            // filegroup, no links are made.
            var fileGroupScript = Peek(1);
            if (fileGroupScript == null || fileGroupScript.Object == null)
                return;

            if (fileGroupScript.Object.Type != DbObjectType.FileGroup)
                return;

            var fileGroup = Peek<DbObjectModel>(1);
            if (fileGroup != null)
            {
                // The file gets a "Filegroup" reference that carries the filegroup's parent. The
                // filegroup gets a "DbFile" reference back, which is the one CloseFileGroup checks
                // for.
                var fileGroupReference = CreateReference(fileGroup.Name, Shell.TextSpan.Empty, DbObjectType.FileGroup, "Filegroup");
                fileGroupReference.Parent = fileGroup.Parent;
                dbFile.AddReference(fileGroupReference);
            }
            var reference = CreateReference(dbFile.Name, Shell.TextSpan.Empty, DbObjectType.DatabaseFile, "DbFile");
            reference.Parent = dbFile.Parent;
            fileGroupScript.Object.AddReference(reference);
        }

        private void CloseDatabase(IAlterObjectModel database)
        {
            // The enable/disable word is read from the current parameters now, while the database
            // closes. The alter action added below applies it to the model later and reports no
            // alter action type.
            var isEnabled = string.Equals(currentParameters[0].Value, "enable", StringComparison.InvariantCultureIgnoreCase);
            database.AlterAction += model =>
            {
                ((SqlDatabaseModel)model).IsFulltextEnabled = isEnabled;
                return AlterActionType.None;
            };
        }

        private void SetEventNotificationProperty(string propertyName, object[] parameters)
        {
            var notification = GetCurrentObject<SqlEventNotificationModel>();
            // The current object must be an event notification model.
            switch (propertyName)
            {
                case "Target":
                    SetEventNotificationTarget(parameters[1]); break;
                case "WithFanIn" :
                    notification.WithFanIn = (bool)parameters[1]; break;
                case "Event":
                    // Each Event clause is appended to the list, so a notification can hold
                    // several events and repeated names are kept.
                    notification.Events.Add(NameConverter.ClearQuotes((string)parameters[1])); break;
                case "BrokerService":
                    notification.BrokerService = NameConverter.ClearStringQuotes((string)parameters[1]); break;
                case "BrokerInstance":
                    notification.BrokerInstance = NameConverter.ClearStringQuotes((string)parameters[1]); break;
            }
        }

        /// <summary>
        /// A string target is handed to SetDdlTarget. Any other target is taken as a list of name
        /// parts and becomes a Queue reference set as the current object's parent. Both paths then
        /// call the base AllocateObject with false.
        /// </summary>
        private void SetEventNotificationTarget(object target)
        {
            if (target is string)
            {
                SetDdlTarget((string)target);
            }
            else
            {
                CurrentObject.Parent = CreateReference(NameConverter.ClearQuotes((IList<string>)target), Shell.TextSpan.Empty, DbObjectType.Queue, null);
            }
            base.AllocateObject(CurrentObject, false);
        }
    }
}
