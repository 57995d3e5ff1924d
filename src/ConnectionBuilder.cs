/*
 * A WinForms dialog collects a driver choice, a connection string and a namespace, and its button
 * click generates files from the database schema. The click handler writes a temporary config,
 * opens a Persist session from it and reads the database metadata. From that metadata it writes
 * one C# class file per table and one combined config file that holds a mapping for every table.
 * The mapping file stays open through the table loop, so each table adds its mapping element while
 * its class file is written.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using System.IO;
using Persist;
using Persist.Sessions;
using Persist.Metadata;

namespace ConnectionBuilder
{
	/// <summary>
	/// Summary description for Form1.
	/// </summary>
	public class Form1 : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Button MakeClasses;
		private System.Windows.Forms.ComboBox DbDriver;
		private System.Windows.Forms.TextBox ConnString;
		private System.Windows.Forms.TextBox Namespace;
		private System.Windows.Forms.Label label3;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public Form1()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// The components are released only when disposing is true. That is the call from
			// Dispose(), not from the finalizer.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.MakeClasses = new System.Windows.Forms.Button();
			this.DbDriver = new System.Windows.Forms.ComboBox();
			this.ConnString = new System.Windows.Forms.TextBox();
			this.Namespace = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Name = "label1";
			this.label1.TabIndex = 0;
			this.label1.Text = "Driver to use:";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(8, 32);
			this.label2.Name = "label2";
			this.label2.TabIndex = 1;
			this.label2.Text = "Connection String:";
			// 
			// MakeClasses
			// 
			this.MakeClasses.Location = new System.Drawing.Point(88, 88);
			this.MakeClasses.Name = "MakeClasses";
			this.MakeClasses.Size = new System.Drawing.Size(168, 23);
			this.MakeClasses.TabIndex = 2;
			this.MakeClasses.Text = "Make XML and Class Files";
			this.MakeClasses.Click += new System.EventHandler(this.MakeClasses_Click);
			// 
			// DbDriver
			// 
			this.DbDriver.Items.AddRange(new object[] {
														  "SQL Server",
														  "Npgsql (PostgreSQL)"});
			this.DbDriver.Location = new System.Drawing.Point(112, 8);
			this.DbDriver.Name = "DbDriver";
			this.DbDriver.Size = new System.Drawing.Size(232, 21);
			this.DbDriver.TabIndex = 3;
			this.DbDriver.Text = "DbDriver";
			// 
			// ConnString
			// 
			this.ConnString.Location = new System.Drawing.Point(112, 32);
			this.ConnString.Name = "ConnString";
			this.ConnString.Size = new System.Drawing.Size(232, 20);
			this.ConnString.TabIndex = 4;
			this.ConnString.Text = "";
			// 
			// Namespace
			// 
			this.Namespace.Location = new System.Drawing.Point(112, 56);
			this.Namespace.Name = "Namespace";
			this.Namespace.Size = new System.Drawing.Size(232, 20);
			this.Namespace.TabIndex = 5;
			this.Namespace.Text = "";
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(8, 56);
			this.label3.Name = "label3";
			this.label3.TabIndex = 6;
			this.label3.Text = "Namespace:";
			// 
			// Form1
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(352, 117);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.label3,
																		  this.Namespace,
																		  this.ConnString,
																		  this.DbDriver,
																		  this.MakeClasses,
																		  this.label2,
																		  this.label1});
			this.Name = "Form1";
			this.Text = "Connection Builder";
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main() 
		{
			Application.Run(new Form1());
		}

		private void MakeClasses_Click(object sender, System.EventArgs e)
		{
			// temp.xml is written to the working directory. It must be closed at the Close call
			// below before LoadXMLConfig reads it back.
			StreamWriter tSw = new StreamWriter("temp.xml");
			tSw.WriteLine("<?xml version=\"1.0\" encoding=\"utf-8\" ?>");
			tSw.WriteLine("<PersistSession xmlns=\"http://persist.example/PersistConfig.xsd\">");
			tSw.WriteLine("\t<PersistConfig>");
			// A DbProvider element is written only for the exact text "SQL Server". Any other
			// selection or typed text, including the Npgsql entry, writes no provider line.
			switch(DbDriver.Text)
			{
				case  "SQL Server":
					tSw.WriteLine("<DbProvider>SqlServer</DbProvider>");
					break;
			}
			tSw.WriteLine("\t\t<ConnectionString>" + ConnString.Text + "</ConnectionString>");
			tSw.WriteLine("\t\t<CacheSqlBuilder>True</CacheSqlBuilder>");
			tSw.WriteLine("\t\t<OuterJoins>False</OuterJoins>");
			tSw.WriteLine("\t\t<DebugMode>Console</DebugMode>");
			tSw.WriteLine("\t\t<DebugLevel>All</DebugLevel>");
			tSw.WriteLine("\t</PersistConfig>");
			tSw.WriteLine("</PersistSession>");
			tSw.Close();

			SessionFactory sessionFactory = new SessionFactory();
			sessionFactory.LoadXMLConfig("temp.xml");
			// This session is used only to fetch the metadata that drives the table loop below.
			Session tSession = sessionFactory.GetSession();

			// Open output file
			StreamWriter tSw2 = new StreamWriter("GeneratedPersistConfig.xml");
			tSw2.WriteLine("<?xml version=\"1.0\" encoding=\"utf-8\" ?>");
			tSw2.WriteLine("<PersistSession xmlns=\"http://persist.example/PersistConfig.xsd\">");
			tSw2.WriteLine("\t<PersistConfig>");
			switch(DbDriver.Text)
			{
				case  "SQL Server":
					tSw2.WriteLine("<DbProvider>SqlServer</DbProvider>");
					break;
			}
			tSw2.WriteLine("\t\t<ConnectionString>" + ConnString.Text + "</ConnectionString>");
			tSw2.WriteLine("\t\t<CacheSqlBuilder>True</CacheSqlBuilder>");
			tSw2.WriteLine("\t\t<OuterJoins>False</OuterJoins>");
			tSw2.WriteLine("\t\t<DebugMode>Console</DebugMode>");
			tSw2.WriteLine("\t\t<DebugLevel>All</DebugLevel>");
			tSw2.WriteLine("\t</PersistConfig>");
			// PersistMappings is left open here. It is closed only after every table's mapping has
			// been appended in the loop.
			tSw2.WriteLine("\t<PersistMappings>");


			DatabaseDef tDbDef = tSession.GetMetadata();
			foreach(TableDef tTableDef in tDbDef.TableDefs)
			{
				// The same writer variable is reused for each table's class file. The file is
				// named after the table and overwrites any existing file with that name.
				tSw = new StreamWriter(tTableDef.Name + ".cs");
				tSw.WriteLine("using System;");
				tSw.WriteLine("");
				tSw.WriteLine("namespace " + Namespace.Text);
				tSw.WriteLine("{");
				tSw.WriteLine("\tpublic class " + tTableDef.Name);
				tSw.WriteLine("\t{");
				tSw.WriteLine("\t\tpublic " + tTableDef.Name + "()");
				tSw.WriteLine("\t\t{");
				tSw.WriteLine("\t\t}");
				tSw.WriteLine("");

				// Every mapping assumes a key column "id" and a sequence named after the table.
				// For example, table Orders in namespace Shop gives Name "Shop.Orders" and
				// SequenceName "Orders_seq".
				tSw2.WriteLine("\t\t<TableMapping Table=\"" + tTableDef.Name + "\" Name=\"" + Namespace.Text + "." + tTableDef.Name + "\" PrimaryKey=\"id\" SequenceName=\"" + tTableDef.Name + "_seq\" Generator=\"sequence\">");
				foreach(FieldDef tFieldDef in tTableDef.FieldDefs)
				{
					tSw2.WriteLine("\t\t\t<FieldMapping FieldName=\"" + tFieldDef.Name + "\"/>");

					// Each field becomes an underscore-prefixed backing field and a public
					// property that both use the field's Type text. For example, field Total of
					// type Decimal yields "_Total" and property "Total".
					tSw.WriteLine("\t\tprivate " + tFieldDef.Type + " _" + tFieldDef.Name + ";");
					tSw.WriteLine("\t\tpublic " + tFieldDef.Type + " " + tFieldDef.Name);
					tSw.WriteLine("\t\t{");
					tSw.WriteLine("\t\t\tget");
					tSw.WriteLine("\t\t\t{");
					tSw.WriteLine("\t\t\t\treturn _" + tFieldDef.Name + ";");
					tSw.WriteLine("\t\t\t}");
					tSw.WriteLine("\t\t\tset");
					tSw.WriteLine("\t\t\t{");
					tSw.WriteLine("\t\t\t\t_" + tFieldDef.Name + "=value;");
					tSw.WriteLine("\t\t\t}");
					tSw.WriteLine("\t\t}");
					tSw.WriteLine("");
				}
				tSw2.WriteLine("\t\t</TableMapping>");
				tSw.WriteLine("\t}");
				tSw.WriteLine("}");
				// Each class file is closed before the loop opens the next table's file.
				tSw.Close();
			}
			tSw2.WriteLine("\t</PersistMappings>");
			tSw2.WriteLine("</PersistSession>");
			// Closing flushes the mapping file. temp.xml is not deleted.
			tSw2.Close();
		}
	}
}
