/*
 * Tracks which messages have been seen, keyed by date, message ID and Base64 hash, in an
 * XML-backed table. The constructor loads any existing file, CheckMark and AddMark query and
 * extend the rows in memory, and nothing is persisted until Save rewrites the file.
 */
using System;
using System.Data;

using System.IO;

namespace SquishIndexer
{
	class MessageMarker
	{
		private string 	Path;
		private DataSet Set;

		public DataTable Table;

		public MessageMarker(string Path)
		{
			this.Path = Path;

			Set = new DataSet("Marker");
			
			Table = Set.Tables.Add("Marks");
			Table.Columns.Add("Date", typeof(DateTime));
			Table.Columns.Add("MessageID", typeof(string));
			Table.Columns.Add("Hash", typeof(string));
			// The three-column key lets Rows.Find match a full triple, and adding a duplicate
			// triple throws ConstraintException.
			Table.PrimaryKey = 	new DataColumn[]{ 
												Table.Columns["Date"], 
												Table.Columns["MessageID"], 
												Table.Columns["Hash"] 
											};

			if(File.Exists(Path))
			{
				Set.ReadXml(Path);
			}
		}

		public bool CheckMark(DateTime Date, string MessageID, byte[] Hash)
		{
			DataRow Row = Table.Rows.Find(new object[]{Date, MessageID, Convert.ToBase64String(Hash)});
			if(Row == null)
			{
				// True means the triple is unmarked, so the message is new.
				return true;
			}
			else
			{
				return false;
			}
		}

		public void AddMark(DateTime Date, string MessageID, byte[] Hash)
		{
			// Callers should check with CheckMark first, because a repeated triple violates the
			// primary key.
			Table.Rows.Add(new object[]{Date, MessageID, Convert.ToBase64String(Hash)});
		}

		public void Save()
		{
			Set.WriteXml(Path);
		}
	}
}
