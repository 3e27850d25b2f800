/*
 * A component that waits for PostgreSQL NOTIFY messages on the channels listed in the
 * comma-separated AlertNames and can also send NOTIFY itself. OnNotification and OnException pass
 * listener callbacks on to the Notification and Error events with this alerter as sender, and
 * Unlisten removes those handlers from the connection's listener and raises Stopped. Setting
 * Active in a designer (Site set) or between BeginInit and EndInit only records fAutoRegister, and
 * EndInit acts on it later. Connection and AlertNames cannot change while fActive is set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Data;

using Devart.Common;

namespace Devart.Data.PostgreSql
{
    [DesignTimeVisible(true)]
    [Designer("Devart.Data.PostgreSql.Design.PgSqlAlerterDesigner, Devart.Data.PostgreSql.Design")]
    [DesignerSerializer("Devart.Data.PostgreSql.Design.PgSqlAlerterSerializer, Devart.Data.PostgreSql.Design", "System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design")]
    [Devart.Common.ResourceKey("PgSqlAlerter_Description")]
    [ToolboxItem(true)]
    internal partial class PgSqlAlerter : System.ComponentModel.Component, System.ComponentModel.ISupportInitialize
    {
        /// <summary>
        /// Comma-separated channel names. The getter turns null into an empty string.
        /// </summary>
        private string fAlertNames;
        /// <summary>
        /// Checked by the Connection and AlertNames setters and by Unlisten, and cleared by
        /// Unlisten.
        /// </summary>
        private bool fActive;
        private PgSqlConnection fConnection;
        /// <summary>
        /// The requested Active value, recorded while sited or loading and read back by the Active
        /// getter in a designer.
        /// </summary>
        private bool fAutoRegister;
        private bool isLoading;
        private bool isAutoRegisterLoaded;
        private PoolOwner fNotification;
        private PoolScope fError;
        private AlertStoppedEventHandler fStopped;

        /// <summary>
        /// Adding itself to the container makes the container dispose this component along with it.
        /// </summary>
        private PgSqlAlerter(System.ComponentModel.IContainer Container) : this()
        {
            Container.Add(this);
        }

        public PgSqlAlerter()
        {
            this.AlertNames = string.Empty;
        }

        public PgSqlAlerter(PgSqlConnection Connection, string AlertNames) : this()
        {
            this.Connection = Connection;
            this.AlertNames = AlertNames;
        }

        private bool DesignTimeInitialized()
        {
            if (isAutoRegisterLoaded)
                return true;

            return Connection != null;
        }

        protected override void Dispose(bool disposing)
        {
            this.DisposeComponent(disposing);

            base.Dispose(disposing);
        }

        /// <summary>
        /// Only explicit disposal deactivates, and any exception from Unlisten is swallowed so base
        /// disposal still runs.
        /// </summary>
        private void DisposeComponent(bool disposing)
        {
            if (!disposing) return;

            try
            {
                Active = false;
            }
            catch { }
        }

        public PgSqlConnection Connection
        {
            get
            {
                return fConnection;
            }
            set
            {
                // Setting the same connection again is a no-op, so it does not throw while active.
                if (value == this.fConnection)
                    return;

                if (fActive)
                {
                    throw new ArgumentException("Now you can not change connection. You should wait until waiting process is finished.");
                }
                this.fConnection = value;
            }
        }

        public bool Active
        {
            get
            {
                if (Site != null)
                    return fAutoRegister;
                else
                    return this.fActive;
            }
            set
            {
                // Only the request is recorded here. Outside a designer, EndInit acts on it.
                if ((Site != null) || isLoading)
                {
                    fAutoRegister = value;
                }
                else
                {
                    if (fActive == value)
                        return;

                    if (!isLoading)
                    {
                        // Switches to the other state: an active alerter unlistens, an inactive
                        // one registers its alert names.
                        if (fActive)
                            Unlisten();
                        else
                            RegisterAlertNames();
                    }
                }
            }
        }

        public string AlertNames
        {
            get
            {
                return fAlertNames == null ? string.Empty : fAlertNames;
            }
            set
            {
                if (value == null)
                    value = string.Empty;

                // The active check comes after null is turned into an empty string, so even null
                // is rejected while active.
                if (fActive)
                {
                    throw new ArgumentException("Now you can not change alert names. You should wait until waiting process is finished.");
                }

                this.fAlertNames = value;
            }
        }

        public void Unlisten()
        {
            if (!this.fActive)
                return;

            // Cleared first, so a nested or repeated call returns at the guard above. The fresh
            // delegates below are equal to earlier ones bound to the same methods on this
            // instance.
            this.fActive = false;

            this.Connection.GetListener().Unsubscribe(ConvertToCollection(AlertNames),
                new PoolOwner(OnNotification),
                new PoolScope(OnException));
            RaiseStopped();
        }

        public void Notify(string  AlertNames)
        {
            this.Notify(AlertNames, null);
        }

        public void Notify(string AlertNames, string payload)
        {
            // Opens the connection if needed, then sends one NOTIFY per listed name.
            this.OpenConnection();			

            string[] alertnames = this.ConvertToCollection(AlertNames);

            for (int i = 0; i < alertnames.Length; i++)
            {
                // Double quotes in the channel are doubled inside the quoted identifier, for
                // example my"chan becomes "my""chan".
                string commandText = string.Format(@"NOTIFY ""{0}""", alertnames[i].Replace("\"", "\"\""));
                if (payload != null)
                {
                    // The payload goes in an E'' string with backslashes and single quotes
                    // doubled, for example it's a\b becomes E'it''s a\\b'. A null payload leaves
                    // the clause out.
                    commandText += string.Format(@", E'{0}'", payload.Replace(@"\", @"\\").Replace("'", "''"));
                }

                using (PgSqlCommand p_PgSqlCommand = new PgSqlCommand(commandText, this.Connection))
                    p_PgSqlCommand.ExecuteNonQuery();
            }
        }

        private void OpenConnection()
        {
            if (this.Connection == null )
                throw new InvalidOperationException("Connection is null.");
            if (fConnection.State != ConnectionState.Open)
                Connection.Open();
        }

        private string[] ConvertToCollection(string AlertNames)
        {
            if (AlertNames == null)
                throw new ArgumentNullException("AlertNames");
            // Splits on commas and drops empty entries without trimming, so "a,,b, c" gives "a",
            // "b" and " c". A null argument throws.
            string[] AlertNamesArr = AlertNames.Split(new char[] { ',' }); List<string> AlertNamesCollection = new List<string>();
            for (int Lv1 = 0; Lv1 < AlertNamesArr.Length; Lv1++)
                if (!string.IsNullOrEmpty(AlertNamesArr[Lv1]))
                    AlertNamesCollection.Add(AlertNamesArr[Lv1]);
            return AlertNamesCollection.ToArray();
        }

        /// <summary>
        /// Passes the listener's notification on with this alerter as sender instead of the
        /// listener's connection.
        /// </summary>
        protected virtual void OnNotification(object sender, NotificationEventArgs2 e)
        {
            if (fNotification != null)
                fNotification(this, e);
        }

        protected virtual void OnException(object sender, ExceptionEventArgs e)
        {
            if (fError != null)
                fError(this, e);
        }

        protected virtual void OnStopped(object sender, AlertStoppedEventArgs e)
        {
            if (fStopped != null)
                fStopped(this, e);
        }

        private void RaiseStopped()
        {
            AlertStoppedEventArgs e = new AlertStoppedEventArgs();
            OnStopped(this, e);
        }

        public event PoolOwner Notification
        {
            add
            {
                fNotification += value;
            }
            remove
            {
                fNotification -= value;
            }
        }

        public event PoolScope Error
        {
            add
            {
                fError += value;
            }
            remove
            {
                fError -= value;
            }
        }

        public event AlertStoppedEventHandler Stopped
        {
            add
            {
                fStopped += value;
            }
            remove
            {
                fStopped -= value;
            }
        }

        void System.ComponentModel.ISupportInitialize.BeginInit()
        {
            // Repeated BeginInit calls are ignored until EndInit runs.
            if (isLoading)
                return;

            isLoading = true;
        }

        void System.ComponentModel.ISupportInitialize.EndInit()
        {
            if (!isLoading)
                return;

            try
            {
                // Applies a deferred Active = true only outside a designer; there the flag is then
                // reset so a later Active read does not report a stale value.
                if (fAutoRegister)
                {
                    if (this.Site == null)
                        RegisterAlertNames();
                }
            }
            finally
            {
                // The finally block clears loading even if registration throws, so later Active
                // sets take effect at once.
                if (this.Site == null)
                    fAutoRegister = false;
                isLoading = false;
            }
        }
    }
}
