// Stands in for the Persist ORM library's Session, which no registry serves.
using System.Data;
using System.Data.Common;
using Persist.Metadata;

namespace Persist.Sessions
{
	public class Session
	{
		private DbConnection _connection;

		public Session(DbConnection connection)
		{
			_connection = connection;
		}

		public DatabaseDef GetMetadata()
		{
			DatabaseDef tDbDef = new DatabaseDef();
			foreach (DataRow tRow in _connection.GetSchema("Tables").Rows)
			{
				TableDef tTableDef = new TableDef { Name = (string)tRow["TABLE_NAME"] };
				DbCommand tCommand = _connection.CreateCommand();
				tCommand.CommandText = "SELECT * FROM \"" + tRow["TABLE_SCHEMA"] + "\".\"" + tTableDef.Name + "\"";
				using (DbDataReader tReader = tCommand.ExecuteReader(CommandBehavior.SchemaOnly))
				{
					for (int i = 0; i < tReader.FieldCount; i++)
					{
						tTableDef.FieldDefs.Add(new FieldDef { Name = tReader.GetName(i), Type = tReader.GetFieldType(i) });
					}
				}
				tDbDef.TableDefs.Add(tTableDef);
			}
			return tDbDef;
		}
	}
}
