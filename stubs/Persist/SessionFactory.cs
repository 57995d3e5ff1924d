// Stands in for the Persist ORM library's SessionFactory, which no registry serves.
using System.Data.Common;
using System.Data.SqlClient;
using System.Xml;
using Npgsql;
using Persist.Sessions;

namespace Persist
{
	public class SessionFactory
	{
		private const string ConfigNamespace = "http://persist.example/PersistConfig.xsd";
		private string _dbProvider;
		private string _connectionString;

		public void LoadXMLConfig(string path)
		{
			XmlDocument tDoc = new XmlDocument();
			tDoc.Load(path);
			XmlNodeList tProvider = tDoc.GetElementsByTagName("DbProvider", ConfigNamespace);
			_dbProvider = tProvider.Count > 0 ? tProvider[0].InnerText : null;
			_connectionString = tDoc.GetElementsByTagName("ConnectionString", ConfigNamespace)[0].InnerText;
		}

		public Session GetSession()
		{
			DbConnection tConnection;
			if (_dbProvider == "SqlServer")
			{
				tConnection = new SqlConnection(_connectionString);
			}
			else
			{
				tConnection = new NpgsqlConnection(_connectionString);
			}
			tConnection.Open();
			return new Session(tConnection);
		}
	}
}
