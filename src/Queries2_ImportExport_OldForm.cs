/*
 * Imports account rows from an encrypted SQL dump, and provides static read and save helpers for
 * configuration, agents and autoprov schemes. Reads build SQL filter strings and pass them to the
 * SQL2 select helpers. Saves build a list of SQL2.FieldValue pairs and hand it to SQL2.SaveRow,
 * keyed on the GUID column. The classes hold no shared state beyond static table-name fields,
 * which are resolved once through DB.GetTableName. SchemesV2.getSchemes runs UpdateSchemesTable
 * before reading, so listing schemes can rewrite brandId values and delete scheme folders.
 */
using System;
using System.Data;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using HelpersObnorelPublic;
using HelpersAutoprov.XLicense;
using HelpersAutoprov;
using AutoprovConsts;
using AutoprovLibs.v2.Structures;
using AutoprovLibs.v2.Structures.DB;
using AutoprovLibs.v2;

public partial class Queries2
{
	public partial class ImportExport_OldForm
	{
		/// <summary>
		/// Returns false only when the file cannot be read; otherwise it returns true, even when no
		/// statement matched. The file is decrypted as a whole and then cut into statements at the
		/// %SQL_STATMENT_END% marker.
		/// </summary>
		public static bool SplitAccountsAndCredentials(string dumpPath)
		{
			string fileError = "";
			string content = InOut.FileToString(ref fileError, dumpPath);
			if(fileError != "")
				return false;
			content = HelpersNinjaTools.DecryptString(content);
			
			//------------SELECT
			foreach(string statment in content.Split("%SQL_STATMENT_END%"))
			{
				// Only ninja_accounts inserts are used; each one becomes an account row plus one
				// credentials row.
				if(statment != "" && statment.StartsWith("INSERT INTO ninja_accounts"))
				{
					string xQuery = statment;
					
					// Keeps only the value list. For example, "...VALUES ('g1','1','n','30');"
					// becomes g1','1','n','30 once the trailing "');" is removed, and the split
					// below gives g1, 1, n, 30.
					xQuery = xQuery.Substring(xQuery.IndexOf("VALUES ('") + "VALUES ('".Length);
					xQuery = xQuery.Replace("');", "");
					
					string[] result = xQuery.Split("','");
					
					if(result.Length>0)
					{
						string GUID = result[0];
						// Missing trailing columns fall back to defaults; numeric ones default to
						// "0" so that Convert.ToInt32 still succeeds. Columns 10 to 13 are not
						// read.
						string Enabled = (result.Length > 1 ? result[1] : "0");
						string Notes = (result.Length > 2 ? result[2] : "");
						string MaxPollingSeconds = (result.Length > 3 ? result[3] : "0");
						string CompanyName = (result.Length > 4 ? result[4] : "");
						string LoginName = (result.Length > 5 ? result[5] : "");
						string AuthPsw = (result.Length > 6 ? result[6] : "");
						string AprUserPassword = (result.Length > 7 ? result[7] : "");
						string ApiLogName = (result.Length > 8 ? result[8] : "");
						string PollIndex = (result.Length > 9 ? result[9] : "0");
						
						string AprWizardPassword = (result.Length > 14 ? result[14] : "");
						string AprAdminPassword = (result.Length > 15 ? result[15] : "");
						string MessagingPassword = (result.Length > 16 ? result[16] : "");
						
						string PriorPoll = (result.Length > 17 ? result[17] : "0");
						string configGUID = (result.Length > 18 ? result[18] : "");
						
						// Convert.ToInt32 throws FormatException on a non-numeric field; nothing
						// catches it here, so any statements after it are not imported.
						Queries2.Accounts.Save(//accountGUID
							GUID, 
							//Enabled
							Enabled, 
							//Notes
							Notes, 
							//MaxPollingSeconds
							Convert.ToInt32(MaxPollingSeconds), 
							//OwnCompanyName
							CompanyName, 
							//PollIndex
							(Polls)Convert.ToInt32(PollIndex), 
							//AprWizardPassword
							AprWizardPassword, 
							//AprAdminPassword
							AprAdminPassword, 
							//MessagingPassword
							MessagingPassword, 
							//configGUID
							configGUID, 
							//saveNotes
							true, 
							//PriorPoll
							Convert.ToInt32(PriorPoll), 
							//savePollIndex
							true);
						
						// The credentials row gets a newly generated GUID and is tied to the
						// account through its GUID, which is why the account is saved first.
						Queries2.Accounts.SaveCredentials(
							HelpersObnorelPublic.Common.NewGUID(32), 
							GUID, 
							0, 
							//LogName
							LoginName, 
							//LogPsw
							AuthPsw, 
							//ApiPsw
							AprUserPassword, 
							//ApiLogName
							ApiLogName);
					}
				}
			}
			return true;
		}
	}

	public class Config
	{
		public Config()
		{
		}
		
		
		
		/// <summary>
		/// Reads the configuration row whose active flag is 1 and whose Deleted flag is 0.
		/// </summary>
		public static DataRow getConfiguration()
		{
			string TABNAME = DB.GetTableName(dbTables.ninja_configuration);
			string CONDIZ = "active=1 AND Deleted=0";
			return SQL2.SELECT_ROW_FROM_TABLE(TABNAME, CONDIZ, true);
		}
		
		
		/// <summary>
		/// Always writes active=1 for the given GUID.
		/// </summary>
		public static bool Save(string configGUID, 
//config
string AprTemplatePath, 
string DownloadContentType, 
string DownloadFileName, 
int UseCryptedParams)
		{
			ArrayList FIELDS = new ArrayList();
			//------------INSERT
			FIELDS.Add(new SQL2.FieldValue("GUID", configGUID));
			FIELDS.Add(new SQL2.FieldValue("active", 1));
			FIELDS.Add(new SQL2.FieldValue("AprTemplatePath", AprTemplatePath));
			FIELDS.Add(new SQL2.FieldValue("DownloadContentType", DownloadContentType));
			FIELDS.Add(new SQL2.FieldValue("DownloadFileName", DownloadFileName));
			FIELDS.Add(new SQL2.FieldValue("UseCryptedParams", UseCryptedParams));
			return SQL2.SaveRow(DB.GetTableName(dbTables.ninja_configuration), FIELDS, "GUID", configGUID);
		}
	}
	
	public class Agents
	{
		private static string tableName = DB.GetTableName(dbTables.ninja_agents);
		
		public Agents()
		{
		}
		
		/// <summary>
		/// GUID&gt;'' skips rows with an empty or NULL GUID. Results are sorted by Lastname, and
		/// deleted agents are included only when getDeleted is true.
		/// </summary>
		public static DataTable GetAgents(bool getDeleted, string alphaIndex)
		{
			StringBuilder SQLFilter = new StringBuilder();
			//---select
			SQLFilter.Append("GUID>''");
			//---filter deleted
			if(!getDeleted)
			{
				SQLFilter.Append(" AND Deleted=0");
			}
			//---alphaIndex
			SQLFilter.Append(Queries2.Common.AppendAlphaIndexSearch(alphaIndex, Queries2.Common.alphaIndexSearchFields.LoginName, true));
			//---get data
			return SQL2.SELECT_FROM_TABLE(tableName, "*", "Lastname", SQL2.OrderBY.ASC, SQLFilter.ToString());
		}
		
		/// <summary>
		/// Lists agents that are neither deleted nor super-admins. The two name columns are merged
		/// into one Name column, for example Lastname X and Firstname Y give "X, Y", and the
		/// original columns are then removed.
		/// </summary>
		public static DataTable GetAgents_NamesList()
		{
			string CONDIZ;
			//---select
			CONDIZ = "Deleted=0 AND isSuperAdmin=0";
			//---get data
			DataTable dtTable = SQL2.SELECT_FROM_TABLE(tableName, "GUID, Firstname, Lastname", "Lastname", SQL2.OrderBY.ASC, CONDIZ);
			//---set single field for name
			dtTable.Columns.Add(new DataColumn("Name"));
			foreach(DataRow dr in dtTable.Rows)
			{
				dr["Name"] = string.Format("{0}, {1}", dr["Lastname"], dr["Firstname"]);
			}
			
			dtTable.Columns.Remove("Lastname");
			dtTable.Columns.Remove("Firstname");
			//---return
			return dtTable;
		}
		
		public static DataRow GetAgent(string agentGUID)
		{
			return Queries2.Common.GetDataRow(dbTables.ninja_agents, agentGUID);
		}
		
		/// <summary>
		/// Matches an active, non-deleted agent by login name and password. Single quotes are
		/// doubled, so it's becomes it''s, and null is treated as empty.
		/// </summary>
		public static DataRow GetAgent(string loginName, string loginPsw)
		{
			StringBuilder SQLFilter = new StringBuilder();
			//---select
			SQLFilter.Append("Active=1");
			SQLFilter.Append(" AND Deleted=0");
			SQLFilter.AppendFormat(" AND LoginName='{0}'", (loginName ?? "").Replace("'", "''"));
			SQLFilter.AppendFormat(" AND LoginPsw='{0}'", (loginPsw ?? "").Replace("'", "''"));
			//---get data
			return SQL2.SELECT_ROW_FROM_TABLE(tableName, SQLFilter.ToString(), true);
		}
		
		/// <summary>
		/// Returns the stored LoginPsw for the agent's GUID, converted to string.
		/// </summary>
		public static string GetLoginPsw(string agentGUID)
		{
			return Convert.ToString(SQL2.SELECT_SCALAR_FROM_TABLE(tableName, "LoginPsw", string.Format("GUID='{0}'", (agentGUID ?? "").Replace("'", "''")), typeof(string)));
		}
		
		/// <summary>
		/// Returns true when at least one other active agent with AgentType 0 exists. Deleted
		/// agents are loaded too, and the filter is evaluated in memory with DataTable.Select
		/// expression syntax.
		/// </summary>
		public static bool TryDeleteAgent(string agentGUID)
		{
			DataRow[] DR;
			//---get all
			DataTable dtTable = Queries2.Agents.GetAgents(true, "");
			//---check against self
			DR = dtTable.Select(string.Format("GUID<>'{0}' AND active=1 AND AgentType={1}", agentGUID, 0));
			
			return (DR.Length > 0);
		}
		
		/// <summary>
		/// Counts agents that use the login name. When a GUID is given, that agent's own row is
		/// excluded, so editing an agent does not count its own current name; a null or empty GUID
		/// checks every row.
		/// </summary>
		public static bool IsUsedLoginName(string agentGUID, string loginName)
		{
			//---generate query
			string SQLquery = "SELECT COUNT(*) FROM " + tableName;
			SQLquery += " WHERE LoginName='" + (loginName ?? "").Replace("'", "''") + "'";
			if((agentGUID ?? "") != "")
			{
				SQLquery += " AND GUID<>'" + agentGUID.Replace("'", "''") + "'";
			}
			//---return
			return Convert.ToInt32(SQL2.GetScalar(SQLquery)) > 0;
		}
		
		/// <summary>
		/// Rights, Schemes, LoginPsw and Deleted are added to the field list only when their save
		/// flag is set. Salutation is always written as 0.
		/// </summary>
		public static bool Save(string agentGUID, 
		int active, 
		int isSuperAdmin, 
		string rights, 
		bool saveRights, 
		string schemes, 
		bool saveSchemes, 
		string loginName, 
		string loginPsw, 
		bool savePassword, 
		string Firstname, 
		string Lastname, 
		string Email, 
		int deleted, 
		bool saveDeleted)
		{
			ArrayList FIELDS = new ArrayList();
			//---generate query
			FIELDS.Add(new SQL2.FieldValue("GUID", agentGUID));
			FIELDS.Add(new SQL2.FieldValue("active", active));
			FIELDS.Add(new SQL2.FieldValue("isSuperAdmin", isSuperAdmin));
			//if permissions are to be saved
			if(saveRights)
			{
				FIELDS.Add(new SQL2.FieldValue("Rights", rights));
			}
			//if schemes are to be saved
			if(saveSchemes)
			{
				FIELDS.Add(new SQL2.FieldValue("Schemes", schemes));
			}
			FIELDS.Add(new SQL2.FieldValue("LoginName", loginName));
			//if password is to be saved
			if(savePassword)
			{
				FIELDS.Add(new SQL2.FieldValue("LoginPsw", loginPsw));
			}
			FIELDS.Add(new SQL2.FieldValue("Salutation", 0));
			FIELDS.Add(new SQL2.FieldValue("Firstname", Firstname));
			FIELDS.Add(new SQL2.FieldValue("Lastname", Lastname));
			FIELDS.Add(new SQL2.FieldValue("Email", Email));
			if(saveDeleted)
			{
				FIELDS.Add(new SQL2.FieldValue("Deleted", deleted));
			}
			//---save row
			return SQL2.SaveRow(tableName, FIELDS, "GUID", agentGUID);
		}
		
		/// <summary>
		/// Writes only the Schemes column for the agent's GUID.
		/// </summary>
		public static bool UpdateSchemes(string agentGUID, string schemes)
		{
			ArrayList FIELDS = new ArrayList();
			FIELDS.Add(new SQL2.FieldValue("GUID", agentGUID));
			FIELDS.Add(new SQL2.FieldValue("Schemes", schemes));
			return SQL2.SaveRow(tableName, FIELDS, "GUID", agentGUID);
		}
	}
	
	public class SchemesV2
	{
		private static string db_schemes = DB.GetTableName(dbTables.ninja_autoprovSchemes);
		private static string db_params = DB.GetTableName(dbTables.ninja_autoprovParams);
		
		public SchemesV2()
		{
		}
		
		//from brands manager to schemes
		private static void UpdateSchemesTable(List<LicBrand> licenseBrands, string softwareFolderPath)
		{
			//    SECTION 1------------------------
			//if SCHEMES are old (Autoprov v1) RESET brandId column
			//brandId has been correctly calculated by the UPGRADE process
			string SQLfilter = "isBrand=0 AND brandId=0";
			// Gives every non-brand scheme that still has brandId 0 the first license brand's ID;
			// licenseBrands must therefore hold at least one entry.
			if(SQL2.SELECT_COUNT_FROM_TABLE(db_schemes, SQLfilter) > 0)
			{
				SQL2.ExecuteCommand(string.Format("UPDATE {0} SET brandId={1} WHERE {2}", db_schemes, licenseBrands[0].BrandID, SQLfilter));
			}
			
			//    SECTION 2------------------------
			//if there is just ONE brand, links its GUID to all SCHEMES created sing old (Autoprov v1) gates
			if(licenseBrands.Count == 1)
			{
				//check have schemes with wrong brandId
				SQLfilter = string.Format("isBrand=0 AND brandId<>{0}", licenseBrands[0].BrandID);
				// With a single licensed brand, non-brand schemes assigned to any other brand are
				// moved to it.
				if(SQL2.SELECT_COUNT_FROM_TABLE(db_schemes, SQLfilter) > 0)
				{
					//get schemes GUIDs
					ArrayList schemesGUIDs = SQL2.GetArrayList(string.Format("SELECT GUID FROM {0} WHERE {1}", db_schemes, SQLfilter));
					//reset brandIds
					SQL2.ExecuteCommand(string.Format("UPDATE {0} SET brandId={1} WHERE {2}", db_schemes, licenseBrands[0].BrandID, SQLfilter));
					//delete schemes classes here
					foreach(string schemeGUID in schemesGUIDs)
					{
						// The folder path is the plain concatenation of softwareFolderPath and the
						// GUID, so softwareFolderPath needs its trailing separator.
						InOut.DeleteDirectory(string.Format("{0}{1}", softwareFolderPath, schemeGUID));
					}
				}
			}
		}

		public static DataSet getSchemes(//current agent is superadmin
			bool agentIsSuperAdmin, 
			//current agent permissions
			ArrayList allowedSchemes, 
			//current agent GUID for safety
			string onlyThisAgentGUID, 
			//true only for brands
			bool isBrand, 
			//true = only not-deleted schemes ... false = all schemes
			bool deletedSchemes, 
			//anything else
			string alphaIndex,
			int licensePollTimer, 
			List<LicBrand> licenseBrands,
			string softwareFolderPath)
		{
			// Runs on every call, before the filter is built, so the brandId values read below are
			// already corrected.
			UpdateSchemesTable(licenseBrands, softwareFolderPath);

			//---SQLFilter
			ArrayList SQLFilter = new ArrayList();
			//---isBrand
			SQLFilter.Add(string.Format("isBrand={0}", isBrand ? 1 : 0));
			//---Deleted
			if(deletedSchemes)
				SQLFilter.Add("Deleted=0");
			//---agent Scheme permissions
			if(!agentIsSuperAdmin)
			{
				//---safety: if dettecting an agent, no schemes and is not superadmin
				//there MUST BE a mistake!
				if(allowedSchemes.Count == 0)
					allowedSchemes.Add("");
				// An empty permission list is given one "" entry, so the IN list matches no scheme
				// rather than becoming empty. The Add changes the caller's list.
				SQLFilter.Add(string.Format("GUID IN ({0})", HelpersObnorelPublic.Common.ArrayToString(allowedSchemes, ",", "'", "'")));
			}
			//---only SCHEMES/BRAND assigned to a given agent
			else if((onlyThisAgentGUID ?? "") != "")
			{
				// Clear empties the caller's list; the reassignment below only changes the local
				// variable.
				allowedSchemes.Clear();
				DataRow DR = SQL2.SELECT_ROW_FROM_TABLE(DB.GetTableName(dbTables.ninja_agents), onlyThisAgentGUID, "GUID");
				if(DR != null)
				{
					// The agent's Schemes column holds GUIDs separated by ";", for example "a;b",
					// which ends up as GUID IN ('a','b').
					allowedSchemes = HelpersObnorelPublic.Common.StringToArrayList(Convert.ToString(DR["Schemes"]), ";", typeof(string));
				}
				//---safety: if dettecting an agent, no schemes and is not superadmin
				//there MUST BE a mistake!
				if(allowedSchemes.Count == 0)
					allowedSchemes.Add("");
				SQLFilter.Add(string.Format("GUID IN ({0})", HelpersObnorelPublic.Common.ArrayToString(allowedSchemes, ",", "'", "'")));
			}
			//---alpha index filtering
			string alphaFilter = Queries2.Common.AppendAlphaIndexSearch(alphaIndex, Queries2.Common.alphaIndexSearchFields.Description, false);
			if((alphaFilter ?? "") != "")
				SQLFilter.Add(alphaFilter);
			//-------------SQL2.SELECT
			DataTable dtSchemes = SQL2.SELECT_FROM_TABLE(db_schemes, HelpersObnorelPublic.Common.ArrayToString(SQLFilter, " AND "));
			
			SchemeComplex schemeComplex = new SchemeComplex();
			schemeComplex.Schemes = Data.DataTableToList<Scheme>(dtSchemes);
			// The ordinal comparison is case-sensitive, so "Z" sorts before "a".
			schemeComplex.Schemes.Sort(delegate(Scheme x, Scheme y)
						{
							return string.CompareOrdinal(x.Description, y.Description);
						});
			
			//---get schemes GUIDs
			ArrayList schemesFilter = new ArrayList();
			foreach(Scheme scheme in schemeComplex.Schemes)
			{
				schemesFilter.Add(scheme.GUID);
			}
			//---read schemes params
			//..............and for EACH SCHEME
			//..............AND for TYPE
			//..............AND for AlternativeSetup param
			if(schemesFilter.Count > 0)
			{
				// The filter is reused, now for the params table: the schemes found above, params
				// type 9, and params text that contains the AlternativeSetup key.
				SQLFilter.Clear();
				SQLFilter.Add(string.Format("SchemeGUID IN ({0})", HelpersObnorelPublic.Common.ArrayToString(schemesFilter, ",", "'", "'")));
				SQLFilter.Add(string.Format("paramsType={0}", 9));
				// Each backslash in the key is written as four in the query text. This filter only
				// narrows the rows; the exact value is read afterwards through libParams.
				SQLFilter.Add(string.Format("params LIKE '%\\n{0}%'", "\\CompilerValue\\AlternativeSetup".Replace("\\", "\\\\\\\\")));
				
				DataTable dtParamsLight = SQL2.SELECT_FROM_TABLE(db_params, HelpersObnorelPublic.Common.ArrayToString(SQLFilter, " AND "));
				List<Params> paramsLight = Data.DataTableToList<Params>(dtParamsLight);
				
				foreach(Params classParams in paramsLight)
				{
					libParams libparams = new libParams(classParams.@params);
					
					Scheme scheme = schemeComplex.Schemes.Find(delegate(Scheme x)
						{
							return x.GUID == classParams.SchemeGUID;
						});
					
					//set new parameter
					scheme.hasAlternativeSetupTemplate = (libParams.GetParamValue(libparams.AprParams, "\\CompilerValue\\AlternativeSetup") ?? "") != "";
				}
			}

			//---heap: add polls
			schemeComplex.Polls = Converts.EnumToGeneric(typeof(Polls), true);
			// The OldPoll entry is removed from the list of poll choices.
			HelpersObnorelPublic.Structures.Enumm oldPoll = schemeComplex.Polls.Find(delegate(HelpersObnorelPublic.Structures.Enumm x) {
				return (x.Value == (int)Polls.OldPoll);	//only old poll
			});
			if(oldPoll != null)
				schemeComplex.Polls.Remove(oldPoll);
			
			//---heap: add Brands
			schemeComplex.Brands = new List<HelpersObnorelPublic.Structures.Enumm>();
			// Only enabled license brands are offered.
			foreach(LicBrand licenseBrand in licenseBrands.FindAll(delegate(LicBrand x) {
					return x.Enabled;
				}))
			{
				schemeComplex.Brands.Add(new HelpersObnorelPublic.Structures.Enumm { Name = licenseBrand.BrandName, Value = licenseBrand.BrandID });
			}
			
			//---heap: add fetch url sequences
			schemeComplex.FetchUrlSequences = Converts.EnumToGeneric(typeof(fetchUrlSequence), true);

			//---heap: add polling timers
			schemeComplex.PollTimers = new List<HelpersObnorelPublic.Structures.Enumm>();
			// Timers below the license minimum are dropped. For example, with licensePollTimer 25,
			// the four values 10 to 20 are removed and 16 remain (25 to 600), each labelled with a
			// seconds mark, such as 25".
			foreach(int pollTimer in new int[] {10, 12, 15, 20, 25, 30, 40, 45, 50, 60, 90, 120, 180, 240, 300, 360, 420, 480, 540, 600})
			{
				if(pollTimer >= licensePollTimer)
					schemeComplex.PollTimers.Add(new HelpersObnorelPublic.Structures.Enumm { Name = string.Format("{0}\"", pollTimer), Value = pollTimer });
			}
			
			//create a dataset where to save DAs
			DataSet retDataSet = new DataSet();
			retDataSet.Tables.Add(Data.ListToDataTable<Scheme>(schemeComplex.Schemes, "Schemes"));
			retDataSet.Tables.Add(Data.ListToDataTable<HelpersObnorelPublic.Structures.Enumm>(schemeComplex.Polls, "Polls"));
			retDataSet.Tables.Add(Data.ListToDataTable<HelpersObnorelPublic.Structures.Enumm>(schemeComplex.Brands, "Brands"));
			retDataSet.Tables.Add(Data.ListToDataTable<HelpersObnorelPublic.Structures.Enumm>(schemeComplex.PollTimers, "PollTimers"));
			retDataSet.Tables.Add(Data.ListToDataTable<HelpersObnorelPublic.Structures.Enumm>(schemeComplex.FetchUrlSequences, "FetchUrlSequences"));
			
			//force tables names
			retDataSet.Tables[0].TableName = "Schemes";
			retDataSet.Tables[1].TableName = "Polls";
			retDataSet.Tables[2].TableName = "Brands";
			retDataSet.Tables[3].TableName = "PollTimer";
			retDataSet.Tables[4].TableName = "FetchUrlSequences";
			
			return retDataSet;
		}
	}

	public partial class Schemes
	{
		private static string dbTable = DB.GetTableName(dbTables.ninja_autoprovSchemes);
		
		public Schemes()
		{
		}
		
		/// <summary>
		/// Reads the MaxLicences column of the scheme with the given GUID; quotes in the GUID are
		/// doubled.
		/// </summary>
		public static int GetMaxLicenses(string schemeGUID)
		{
			string filter = string.Format("GUID='{0}'", (schemeGUID ?? "").Replace("'", "''"));
			return Convert.ToInt32(SQL2.SELECT_SCALAR_FROM_TABLE(dbTable, "MaxLicences", filter, typeof(int)));
		}
		
		/// <summary>
		/// Returns non-deleted schemes with a non-empty GUID, sorted by Description.
		/// </summary>
		public static DataTable getSchemesList(bool isSuperAdmin, ArrayList agentSchemes)
		{
			//---SQL_SELECT_FIELDS
			string retFields = "GUID, Description, isBrand, brandId";
			//---SQL_WHERE_FILTER
			StringBuilder SQLfilter;
			SQLfilter = new StringBuilder();
			SQLfilter.Append("GUID<>'' AND Deleted=0");
			if(isSuperAdmin == false)
			{
				//---an agent with no schemes sees none
				SQLfilter.AppendFormat(" AND GUID IN ({0})", HelpersObnorelPublic.Common.ArrayToString((agentSchemes != null && agentSchemes.Count > 0) ? agentSchemes : new ArrayList { "" }, ",", "'", "'"));
			}
			//-------------SQL2.SELECT
			return SQL2.SELECT_FROM_TABLE(dbTable, retFields, "Description", SQL2.OrderBY.ASC, SQLfilter.ToString());
		}
		
		
		/// <summary>
		/// Every column is written on each call except Deleted, which is written only when
		/// saveDeleted is true. Enum values are stored as their integer codes.
		/// </summary>
		public static bool Save(string schemeGUID, 
			string description, 
			int active, 
			int isBrand, 
			string phoneId, 
			int disablePoll, 
			int pollTimer, 
			int priorPoll, 
			Polls pollIndex, 
			int brandId, 
			string setupTemplate, 
			int ACSActive, 
			string ACSServer, 
			int maxLicences, 
			DateTime validUntil, 
			int forceDisplayName, 
			int forceUsername, 
			int forceAuthUsername, 
			int forcePassword, 
			fetchUrlSequence fetchUrlSequence, 
			int deleted, 
			bool saveDeleted)
		{
			//---reset data to be saved...................................
			ArrayList SQLvalues = new ArrayList();
			//---INSERT all possible fields
			SQLvalues.Add(new SQL2.FieldValue("GUID", schemeGUID));
			SQLvalues.Add(new SQL2.FieldValue("Description", description));
			SQLvalues.Add(new SQL2.FieldValue("active", active));
			SQLvalues.Add(new SQL2.FieldValue("isBrand", isBrand));
			SQLvalues.Add(new SQL2.FieldValue("phoneId", phoneId));
			SQLvalues.Add(new SQL2.FieldValue("disablePoll", disablePoll));
			SQLvalues.Add(new SQL2.FieldValue("pollTimer", pollTimer));
			SQLvalues.Add(new SQL2.FieldValue("priorPoll", priorPoll));
			SQLvalues.Add(new SQL2.FieldValue("pollIndex", (int)pollIndex));
			SQLvalues.Add(new SQL2.FieldValue("setupTemplate", setupTemplate));
			SQLvalues.Add(new SQL2.FieldValue("brandId", brandId));
			SQLvalues.Add(new SQL2.FieldValue("ACSActive", ACSActive));
			SQLvalues.Add(new SQL2.FieldValue("ACSServer", ACSServer));
			SQLvalues.Add(new SQL2.FieldValue("maxLicences", maxLicences));
			SQLvalues.Add(new SQL2.FieldValue("validUntil", validUntil));
			SQLvalues.Add(new SQL2.FieldValue("forceDisplayName", forceDisplayName));
			SQLvalues.Add(new SQL2.FieldValue("forceUsername", forceUsername));
			SQLvalues.Add(new SQL2.FieldValue("forceAuthUsername", forceAuthUsername));
			SQLvalues.Add(new SQL2.FieldValue("forcePassword", forcePassword));
			SQLvalues.Add(new SQL2.FieldValue("fetchUrlSequence", (int)fetchUrlSequence));
			if(saveDeleted)
				SQLvalues.Add(new SQL2.FieldValue("Deleted", deleted));
			//---save row
			return SQL2.SaveRow(dbTable, SQLvalues, "GUID", schemeGUID);
		}
	}
}
