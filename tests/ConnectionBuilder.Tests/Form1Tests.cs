/*
 * Tests that fill in Form1's controls by name, click MakeClasses and then read the files it writes
 * to the current directory: C# classes per table, GeneratedPersistConfig.xml and temp.xml. Each
 * test gets a fresh temporary working directory, so reading files by relative path only sees that
 * test's output.
 */
using System;
using System.Data.SqlClient;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using Npgsql;
using Xunit;

namespace ConnectionBuilder.Tests
{
	// One class: each test changes the working directory, so they must not run in parallel.
	public class Form1Tests
	{
		/// <summary>
		/// The CONNECTIONBUILDER_DB environment variable overrides the default, which is a local
		/// PostgreSQL database.
		/// </summary>
		private static readonly string _connString = Environment.GetEnvironmentVariable("CONNECTIONBUILDER_DB") ?? "Host=127.0.0.1;Username=postgres;Database=postgres";

		/// <summary>
		/// xUnit builds a new instance for each test, so every test starts in its own empty
		/// directory.
		/// </summary>
		public Form1Tests()
		{
			string tDir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			Directory.CreateDirectory(tDir);
			Environment.CurrentDirectory = tDir;
		}

		private static void ClickMakeClasses(string driver, string connString)
		{
			Form1 tForm = new Form1();
			((ComboBox)tForm.Controls["DbDriver"]).SelectedItem = driver;
			tForm.Controls["ConnString"].Text = connString;
			tForm.Controls["Namespace"].Text = "Shop.Model";
			// The form is shown first because Button.PerformClick only raises Click when the
			// button can be selected.
			tForm.Show();
			((Button)tForm.Controls["MakeClasses"]).PerformClick();
		}

		[Fact]
		public void WritesClassesAndMappingForEachPostgreSqlTable()
		{
			using (NpgsqlConnection tConnection = new NpgsqlConnection(_connString))
			{
				tConnection.Open();
				// Five columns in all, three in customer and two in orders, which the FieldMapping
				// count below relies on.
				new NpgsqlCommand("DROP TABLE IF EXISTS customer, orders; CREATE TABLE customer (id serial PRIMARY KEY, name varchar(40), balance numeric(10,2)); CREATE TABLE orders (id bigint PRIMARY KEY, shipped boolean)", tConnection).ExecuteNonQuery();
			}

			ClickMakeClasses("Npgsql (PostgreSQL)", _connString);

			string tCustomer = File.ReadAllText("customer.cs");
			Assert.Contains("namespace Shop.Model", tCustomer);
			Assert.Contains("public class customer", tCustomer);
			Assert.Contains("public System.Decimal balance", tCustomer);
			Assert.Contains("public System.Boolean shipped", File.ReadAllText("orders.cs"));
			Assert.Contains("<TableMapping Table=\"orders\" Name=\"Shop.Model.orders\"", File.ReadAllText("GeneratedPersistConfig.xml"));
			XmlDocument tMapping = new XmlDocument();
			tMapping.Load("GeneratedPersistConfig.xml");
			// This count assumes the database has no other tables.
			Assert.Equal(5, tMapping.GetElementsByTagName("FieldMapping", "http://persist.example/PersistConfig.xsd").Count);
		}

		[Fact]
		public void NoDriverChosenReadsThroughTheDefaultProvider()
		{
			ClickMakeClasses(null, _connString);

			// Without a chosen driver no DbProvider element is written. The load on the next line
			// fails the test if the mapping file is not well-formed XML.
			Assert.DoesNotContain("<DbProvider>", File.ReadAllText("temp.xml"));
			new XmlDocument().Load("GeneratedPersistConfig.xml");
		}

		[Fact]
		public void SqlServerDriverConnectsThroughSqlClient()
		{
			// Port 1 with a two-second timeout makes the connection fail quickly. A SqlException
			// shows that SqlClient, not Npgsql, made the attempt.
			Assert.Throws<SqlException>(() => ClickMakeClasses("SQL Server", "Server=127.0.0.1,1;Connect Timeout=2"));
			// temp.xml is checked after the failure, so it must already be written before the
			// connection is opened.
			Assert.Contains("<DbProvider>SqlServer</DbProvider>", File.ReadAllText("temp.xml"));
		}
	}
}
