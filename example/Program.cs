//The host's part: sets the connection string and the dump passphrase, imports an old accounts dump
//and prints the accounts and credentials now stored.
//Arguments: connectionString passphrase dumpPath, else QUERIES2_CONNECTION, QUERIES2_PASSPHRASE, QUERIES2_DUMP.
using System;
using System.Data;
using HelpersAutoprov;
using AutoprovConsts;

public class Program
{
	private static string Setting(string[] args, int index, string name)
	{
		return args.Length > index ? args[index] : Environment.GetEnvironmentVariable(name);
	}
	
	public static void Main(string[] args)
	{
		SQL2.ConnectionString = Setting(args, 0, "QUERIES2_CONNECTION");
		HelpersNinjaTools.DumpPassphrase = Setting(args, 1, "QUERIES2_PASSPHRASE");
		Queries2.ImportExport_OldForm.SplitAccountsAndCredentials(Setting(args, 2, "QUERIES2_DUMP"));
		foreach(dbTables table in new dbTables[] { dbTables.ninja_accounts, dbTables.ninja_credentials })
		{
			Console.WriteLine(DB.GetTableName(table));
			foreach(DataRow dr in SQL2.SELECT_FROM_TABLE(DB.GetTableName(table), "").Rows)
				Console.WriteLine("  " + string.Join(" | ", dr.ItemArray));
		}
	}
}
