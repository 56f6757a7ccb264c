/*
 * Builds column lists for account and credential rows and hands them to SQL2.SaveRow, which
 * updates the row with the matching GUID or else inserts a new one. Each list starts with the
 * GUID, so an insert also writes the key. Notes and PollIndex are added only when asked for, so an
 * update leaves those columns unchanged. An insert without them falls back on the table's
 * defaults.
 */
using System;
using System.Collections;
using HelpersAutoprov;
using AutoprovConsts;

public partial class Queries2
{
	public class Accounts
	{
		public static bool Save(string accountGUID, 
		string Enabled, 
		string Notes, 
		int MaxPollingSeconds, 
		string OwnCompanyName, 
		Polls PollIndex, 
		string AprWizardPassword, 
		string AprAdminPassword, 
		string MessagingPassword, 
		string configGUID, 
		bool saveNotes, 
		int PriorPoll, 
		bool savePollIndex)
		{
			ArrayList FIELDS = new ArrayList();
			FIELDS.Add(new SQL2.FieldValue("GUID", accountGUID));
			FIELDS.Add(new SQL2.FieldValue("Enabled", Enabled));
			if(saveNotes)
			{
				FIELDS.Add(new SQL2.FieldValue("Notes", Notes));
			}
			FIELDS.Add(new SQL2.FieldValue("MaxPollingSeconds", MaxPollingSeconds));
			FIELDS.Add(new SQL2.FieldValue("OwnCompanyName", OwnCompanyName));
			if(savePollIndex)
			{
				// Stored as the enum's number, so Polls.OldPoll saves 2.
				FIELDS.Add(new SQL2.FieldValue("PollIndex", (int)PollIndex));
			}
			FIELDS.Add(new SQL2.FieldValue("AprWizardPassword", AprWizardPassword));
			FIELDS.Add(new SQL2.FieldValue("AprAdminPassword", AprAdminPassword));
			FIELDS.Add(new SQL2.FieldValue("MessagingPassword", MessagingPassword));
			// Every listed column, passwords included, is overwritten with the passed value, even
			// when that value is null or empty.
			FIELDS.Add(new SQL2.FieldValue("configGUID", configGUID));
			FIELDS.Add(new SQL2.FieldValue("PriorPoll", PriorPoll));
			return SQL2.SaveRow(DB.GetTableName(dbTables.ninja_accounts), FIELDS, "GUID", accountGUID);
		}
		
		public static bool SaveCredentials(string credentialsGUID, 
		string accountGUID, 
		int deleted, 
		string LogName, 
		string LogPsw, 
		string ApiPsw, 
		string ApiLogName)
		{
			ArrayList FIELDS = new ArrayList();
			FIELDS.Add(new SQL2.FieldValue("GUID", credentialsGUID));
			FIELDS.Add(new SQL2.FieldValue("accountGUID", accountGUID));
			FIELDS.Add(new SQL2.FieldValue("Deleted", deleted));
			FIELDS.Add(new SQL2.FieldValue("LogName", LogName));
			FIELDS.Add(new SQL2.FieldValue("LogPsw", LogPsw));
			FIELDS.Add(new SQL2.FieldValue("ApiPsw", ApiPsw));
			FIELDS.Add(new SQL2.FieldValue("ApiLogName", ApiLogName));
			// Credentials are keyed by their own GUID; accountGUID only links them to an account
			// and is rewritten on every save.
			return SQL2.SaveRow(DB.GetTableName(dbTables.ninja_credentials), FIELDS, "GUID", credentialsGUID);
		}
	}
}
