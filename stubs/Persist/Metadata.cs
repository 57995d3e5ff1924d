// Stands in for the Persist ORM library's metadata classes, which no registry serves.
using System;
using System.Collections.Generic;

namespace Persist.Metadata
{
	public class DatabaseDef
	{
		public List<TableDef> TableDefs = new List<TableDef>();
	}

	public class TableDef
	{
		public string Name;
		public List<FieldDef> FieldDefs = new List<FieldDef>();
	}

	public class FieldDef
	{
		public string Name;
		public Type Type;
	}
}
