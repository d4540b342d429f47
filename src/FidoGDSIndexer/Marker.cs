/*
 * Keeps an in-memory set of message marks, each a date, sender, message ID and Base64 hash, so
 * messages seen before can be recognised, and persists the set as XML. Callers check with Verify,
 * add with Register, and read or write the whole set with Load and Save.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Data;

namespace SquishIndexer
{
    class Marker
    {
        #region Public Members

        public DataTable Table;

        #endregion
        #region Private Members

        private DataSet Set;

        #endregion
        #region Constructors

        public Marker()
        {
            // Create a data set.
            Set = new DataSet("Marker");
            // Create messages table.
            Table = Set.Tables.Add("Marks");
            Table.Columns.Add("Date", typeof(DateTime));
            Table.Columns.Add("From", typeof(String));
            Table.Columns.Add("MessageID", typeof(String));
            Table.Columns.Add("Hash", typeof(String));
            // The key spans all four columns, so a mark matches only when every field, including
            // the exact hash, is equal.
            Table.PrimaryKey = new DataColumn[] { Table.Columns["Date"], Table.Columns["From"], Table.Columns["MessageID"], Table.Columns["Hash"] };
        }

        #endregion
        #region Public Methods

        public bool Verify(DateTime Date, String From, String MessageID, Byte[] Hash)
        {
            // Returns true when no matching row exists, meaning the message is new; hash bytes are
            // Base64-encoded to match the stored string column.
            return Table.Rows.Find(new Object[] { Date, From, MessageID, Convert.ToBase64String(Hash) }) == null;
        }

        public void Register(DateTime Date, String From, String MessageID, Byte[] Hash)
        {
            // Register a message once.
            if (Verify(Date, From, MessageID, Hash))
                Table.Rows.Add(new Object[] { Date, From, MessageID, Convert.ToBase64String(Hash) });
        }

        /// <summary>
        /// Load a data set.
        /// </summary>
        public void Load(String FileName)
        {
            // A missing file leaves the table empty, so every message counts as new.
            if (File.Exists(FileName))
                Set.ReadXml(FileName);
        }

        /// <summary>
        /// Save a data set.
        /// </summary>
        public void Save(String FileName)
        {
            // WriteXml replaces any existing file with the current rows.
            Set.WriteXml(FileName);
        }

        #endregion
    }

}
