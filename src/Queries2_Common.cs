/*
 * Shared query pieces: a LIKE prefix filter named after an enum field, and a GUID lookup on any
 * dbTables table.
 */
using System.Data;
using HelpersAutoprov;
using AutoprovConsts;

public partial class Queries2
{
	public class Common
	{
		public enum alphaIndexSearchFields { LoginName, Description }
		
		//"field LIKE 'x%'", led by " AND " when asked; "" without an alphaIndex
		public static string AppendAlphaIndexSearch(string alphaIndex, alphaIndexSearchFields field, bool addAnd)
		{
			if((alphaIndex ?? "") == "")
				return "";
			// Single quotes are doubled, so "O'B" with Description and addAnd gives " AND
			// Description LIKE 'O''B%'"; % and _ in alphaIndex still act as wildcards.
			return string.Format("{0}{1} LIKE '{2}%'", addAnd ? " AND " : "", field, alphaIndex.Replace("'", "''"));
		}
		
		public static DataRow GetDataRow(dbTables table, string GUID)
		{
			return SQL2.SELECT_ROW_FROM_TABLE(DB.GetTableName(table), GUID, "GUID");
		}
	}
}
