/*
 * Integration tests that run Queries2 against a live MySQL database and check dump import,
 * configuration, agent and scheme queries by the rows they store and return. xUnit runs the
 * constructor before each test. It points SQL2 at the database named by QUERIES2_CONNECTION, or at
 * a local default, sets the dump passphrase, and empties every dbTables table, so each test starts
 * clean. Helpers insert agents and schemes with fixed defaults, call getSchemes with two default
 * brands, and join a column into a comma-separated string for short asserts. The import test needs
 * the openssl command on the path.
 */
using System.Collections;
using System.Data;
using System.Diagnostics;
using AutoprovConsts;
using HelpersAutoprov;
using HelpersAutoprov.XLicense;
using Xunit;

//all tests share one database, so they stay in this one class and never run in parallel
public class JobsTests
{
	public JobsTests()
	{
		SQL2.ConnectionString = Environment.GetEnvironmentVariable("QUERIES2_CONNECTION") ?? "Server=127.0.0.1;Database=ninja;User ID=ninja;Password=ninja";
		HelpersNinjaTools.DumpPassphrase = "secret";
		// Rows are deleted but the tables are kept, so the schema must already exist.
		foreach(dbTables table in Enum.GetValues<dbTables>())
			SQL2.ExecuteCommand("DELETE FROM " + DB.GetTableName(table));
	}

	/// <summary>
	/// Every agent gets password "psw" and first name "F" plus its GUID, which the login and
	/// name-list tests rely on.
	/// </summary>
	static void Agent(string guid, string login, string lastname, int active = 1, int superAdmin = 0, int deleted = 0, string schemes = "") =>
		Queries2.Agents.Save(guid, active, superAdmin, "", true, schemes, true, login, "psw", true, "F" + guid, lastname, "", deleted, true);

	/// <summary>
	/// The fixed 5 is the licence count that GetsMaxLicenses expects, and brandId defaults to 1,
	/// the enabled brand in GetSchemes' default list.
	/// </summary>
	static void Scheme(string guid, string description, int isBrand = 0, int brandId = 1, int deleted = 0) =>
		Queries2.Schemes.Save(guid, description, 1, isBrand, "", 0, 60, 0, Polls.NewPoll, brandId, "", 0, "", 5, DateTime.Today, 0, 0, 0, 0, fetchUrlSequence.PrimaryFirst, deleted, true);

	/// <summary>
	/// The default brands are B1 (id 1, enabled) and B2 (id 2, not enabled), so only B1 should show
	/// in the Brands table; the 30 is the value expected back in PollTimer.
	/// </summary>
	static DataSet GetSchemes(bool superAdmin, ArrayList allowed, string agent = "", bool isBrand = false, bool deleted = true, string alpha = "", List<LicBrand> brands = null, string folder = "") =>
		Queries2.SchemesV2.getSchemes(superAdmin, allowed, agent, isBrand, deleted, alpha, 30, brands ?? new List<LicBrand> { new LicBrand { BrandID = 1, BrandName = "B1", Enabled = true }, new LicBrand { BrandID = 2, BrandName = "B2" } }, folder);

	/// <summary>
	/// Joins values in row order, so rows al and bob give "al,bob".
	/// </summary>
	static string Column(DataTable table, string column) => string.Join(",", table.Rows.Cast<DataRow>().Select(dr => dr[column]));

	/// <summary>
	/// Every column ordered by GUID, which gives the asserts a fixed row order.
	/// </summary>
	static DataTable Rows(dbTables table) => SQL2.SELECT_FROM_TABLE(DB.GetTableName(table), "*", "GUID", SQL2.OrderBY.ASC, "");

	[Fact]
	public void ImportsAccountsAndCredentialsFromDump()
	{
		// Each account statement carries 19 values; the asserts below show which of them land in
		// accounts and which in credentials.
		string Account(int i) => $"INSERT INTO ninja_accounts VALUES ('A{i}','1','note{i}','30','Co{i}','login{i}','auth{i}','apr{i}','api{i}','1','x','x','x','x','wiz{i}','adm{i}','msg{i}','3','cfg{i}');";
		string plain = Path.GetTempFileName(), dump = Path.GetTempFileName();
		// Statements are joined by the %SQL_STATMENT_END% marker. The configuration insert checks
		// that other tables are skipped, and the one-value A3 row checks that short rows still
		// import.
		File.WriteAllText(plain, string.Join("%SQL_STATMENT_END%", Account(1), "INSERT INTO ninja_configuration VALUES ('C1','1');", Account(2), "INSERT INTO ninja_accounts VALUES ('A3');"));
		// openssl writes the salted base64 format that DecryptString reads, with the same
		// passphrase the constructor set; WaitForExit makes sure the dump is complete before
		// import.
		Process.Start("openssl", $"enc -aes-256-cbc -pbkdf2 -base64 -pass pass:secret -in {plain} -out {dump}").WaitForExit();

		Assert.True(Queries2.ImportExport_OldForm.SplitAccountsAndCredentials(dump));

		DataTable accounts = Rows(dbTables.ninja_accounts);
		Assert.Equal("A1,A2,A3", Column(accounts, "GUID"));
		// Only account columns stay in the account row, and numeric strings such as '30' come back
		// as numbers.
		Assert.Equal(new object[] { "A2", 1, "note2", 30, "Co2", 1, "wiz2", "adm2", "msg2", "cfg2", 3 }, accounts.Rows[1].ItemArray);
		// A3 had only its GUID, so every other column is expected at its empty or zero default.
		Assert.Equal(new object[] { "A3", 0, "", 0, "", 0, "", "", "", "", 0 }, accounts.Rows[2].ItemArray);
		DataTable credentials = SQL2.SELECT_FROM_TABLE(DB.GetTableName(dbTables.ninja_credentials), "accountGUID, LogName, LogPsw, ApiPsw, ApiLogName", "accountGUID", SQL2.OrderBY.ASC, "");
		Assert.Equal(new object[] { "A2", "login2", "auth2", "apr2", "api2" }, credentials.Rows[1].ItemArray);
		// Every account, A3 included, gets a credentials row linked by accountGUID.
		Assert.Equal("A1,A2,A3", Column(credentials, "accountGUID"));
		// The configuration statement in the dump must not be run.
		Assert.Empty(Rows(dbTables.ninja_configuration).Rows);
	}

	[Fact]
	public void MissingDumpImportsNothing()
	{
		// A path that does not exist returns false instead of throwing and imports nothing.
		Assert.False(Queries2.ImportExport_OldForm.SplitAccountsAndCredentials("/no/such/dump"));
		Assert.Empty(Rows(dbTables.ninja_accounts).Rows);
	}

	[Fact]
	public void ReadsActiveConfiguration()
	{
		Queries2.Config.Save("C1", "/templates", "text/plain", "apr.txt", 1);
		// The saved template path is expected back under the AprTemplatePath key.
		Assert.Equal("/templates", Queries2.Config.getConfiguration()["AprTemplatePath"]);
	}

	[Fact]
	public void ListsAgents()
	{
		Agent("B", "bob", "Zeta");
		Agent("A", "al", "Alpha");
		Agent("D", "dan", "Mid", deleted: 1);
		// Deleted agents show only when asked for, and lists are sorted by Lastname, so Alpha,
		// Mid, Zeta gives al, dan, bob; "b" then filters by login-name prefix.
		Assert.Equal("al,bob", Column(Queries2.Agents.GetAgents(false, ""), "LoginName"));
		Assert.Equal("al,dan,bob", Column(Queries2.Agents.GetAgents(true, ""), "LoginName"));
		Assert.Equal("bob", Column(Queries2.Agents.GetAgents(false, "b"), "LoginName"));
	}

	[Fact]
	public void ListsAgentNames()
	{
		Agent("B", "bob", "Zeta");
		Agent("S", "root", "Admin", superAdmin: 1);
		Agent("D", "dan", "Mid", deleted: 1);
		DataTable names = Queries2.Agents.GetAgents_NamesList();
		// Deleted and super-admin agents are left out, and names come back as "Lastname,
		// Firstname".
		Assert.Equal("Zeta, FB", Column(names, "Name"));
		Assert.Equal(new[] { "GUID", "Name" }, names.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
	}

	[Fact]
	public void GetsOneAgent()
	{
		Agent("A", "al", "Alpha");
		Assert.Equal("al", Queries2.Agents.GetAgent("A")["LoginName"]);
	}

	[Fact]
	public void LogsAgentIn()
	{
		Agent("A", "al", "Alpha");
		Agent("I", "ina", "Idle", active: 0);
		// Login needs both the right password and an active agent; either failure gives null.
		Assert.Equal("A", Queries2.Agents.GetAgent("al", "psw")["GUID"]);
		Assert.Null(Queries2.Agents.GetAgent("al", "wrong"));
		Assert.Null(Queries2.Agents.GetAgent("ina", "psw"));
		Assert.Equal("psw", Queries2.Agents.GetLoginPsw("A"));
	}

	[Fact]
	public void DeletesAgentOnlyWhileAnotherActiveOneExists()
	{
		Agent("A", "al", "Alpha");
		Agent("I", "ina", "Idle", active: 0);
		// Deleting A is refused while the only other agent is inactive, and allowed once the
		// active agent bob exists.
		Assert.False(Queries2.Agents.TryDeleteAgent("A"));
		Agent("B", "bob", "Zeta");
		Assert.True(Queries2.Agents.TryDeleteAgent("A"));
	}

	[Fact]
	public void FindsUsedLoginName()
	{
		Agent("A", "al", "Alpha");
		// A login name counts as used only when an agent with another GUID holds it.
		Assert.True(Queries2.Agents.IsUsedLoginName("B", "al"));
		Assert.False(Queries2.Agents.IsUsedLoginName("A", "al"));
	}

	[Fact]
	public void SavesAgentAndSchemes()
	{
		Agent("A", "al", "Alpha");
		// With the save flags false, login and last name change while LoginPsw is expected to stay
		// "psw".
		Queries2.Agents.Save("A", 1, 0, "", false, "", false, "al2", "new", false, "Al", "Alpha2", "", 0, false);
		Queries2.Agents.UpdateSchemes("A", "S1;S2");
		DataRow agent = Queries2.Agents.GetAgent("A");
		Assert.Equal(new object[] { "al2", "psw", "Alpha2", "S1;S2" }, new[] { agent["LoginName"], agent["LoginPsw"], agent["Lastname"], agent["Schemes"] });
	}

	[Fact]
	public void GetsSchemesPageData()
	{
		// Descriptions run from D24 down to D00 as GUIDs rise, so a result sorted by GUID would
		// fail the order assert.
		for(int i = 0; i < 25; i++)
			Scheme($"S{i:00}", $"D{24 - i:00}");
		// S03 names an alternative setup file and S04 leaves it empty, so only S03 should be
		// flagged hasAlternativeSetupTemplate.
		ArrayList FIELDS = new ArrayList { new SQL2.FieldValue("SchemeGUID", "S03"), new SQL2.FieldValue("paramsType", 9), new SQL2.FieldValue("params", "\\A=1\n\\CompilerValue\\AlternativeSetup=alt.xml") };
		SQL2.SaveRow(DB.GetTableName(dbTables.ninja_autoprovParams), FIELDS, "SchemeGUID", "S03");
		FIELDS[0] = new SQL2.FieldValue("SchemeGUID", "S04");
		FIELDS[2] = new SQL2.FieldValue("params", "\\A=1\n\\CompilerValue\\AlternativeSetup=");
		SQL2.SaveRow(DB.GetTableName(dbTables.ninja_autoprovParams), FIELDS, "SchemeGUID", "S04");

		DataSet data = GetSchemes(true, new ArrayList());

		Assert.Equal("Schemes,Polls,Brands,PollTimer,FetchUrlSequences", string.Join(",", data.Tables.Cast<DataTable>().Select(t => t.TableName)));
		string[] descriptions = Column(data.Tables[0], "Description").Split(',');
		// Schemes must come back sorted by Description in ordinal order.
		Assert.Equal(descriptions.Order(StringComparer.Ordinal), descriptions);
		Assert.Equal("S03", Column(new DataView(data.Tables[0], "hasAlternativeSetupTemplate=true", "", DataViewRowState.CurrentRows).ToTable(), "GUID"));
		// OldPoll, value 2, is expected to be missing from the Polls list.
		Assert.DoesNotContain("2", Column(data.Tables["Polls"], "Value"));
		Assert.Equal("B1", Column(data.Tables["Brands"], "Name"));
		Assert.Equal(30, data.Tables["PollTimer"].Rows[0]["Value"]);
	}

	[Fact]
	public void GetsMaxLicenses()
	{
		Scheme("S1", "One");
		Assert.Equal(5, Queries2.Schemes.GetMaxLicenses("S1"));
	}

	[Fact]
	public void ListsSchemes()
	{
		Scheme("S1", "One");
		Scheme("S2", "Two", deleted: 1);
		Scheme("S3", "Three");
		// A non-super-admin sees only listed schemes that are not deleted; a super-admin sees
		// every scheme that is not deleted, whatever the list.
		Assert.Equal("S1", Column(Queries2.Schemes.getSchemesList(false, new ArrayList { "S1", "S2" }), "GUID"));
		Assert.Equal("S1,S3", Column(Queries2.Schemes.getSchemesList(true, new ArrayList { "S1" }), "GUID"));
		Assert.Empty(Queries2.Schemes.getSchemesList(false, new ArrayList()).Rows);
	}

	[Fact]
	public void FiltersSchemesByAgentBrandAndDeleted()
	{
		Scheme("S1", "One");
		Scheme("S2", "Two", deleted: 1);
		Scheme("S3", "Three", isBrand: 1);
		Agent("A", "al", "Alpha", schemes: "S1;S2;");
		// Without super-admin rights only the allowed list counts, minus deleted and brand
		// schemes. An agent GUID limits a super-admin to that agent's semicolon list, and deleted:
		// false brings S2 back.
		Assert.Equal("S1", Column(GetSchemes(false, new ArrayList { "S1", "S3" }).Tables[0], "GUID"));
		Assert.Empty(GetSchemes(false, new ArrayList()).Tables[0].Rows);
		Assert.Equal("S1", Column(GetSchemes(true, new ArrayList(), "A").Tables[0], "GUID"));
		Assert.Equal("S1,S2", Column(GetSchemes(true, new ArrayList(), "A", deleted: false).Tables[0], "GUID"));
		// isBrand keeps only brand schemes, and alpha filters them by Description prefix.
		Assert.Equal("S3", Column(GetSchemes(true, new ArrayList(), isBrand: true).Tables[0], "GUID"));
		Assert.Equal("S3", Column(GetSchemes(true, new ArrayList(), isBrand: true, alpha: "Th").Tables[0], "GUID"));
	}

	[Fact]
	public void UpdatesSchemesBrands()
	{
		string folder = Directory.CreateTempSubdirectory().FullName + "/";
		Directory.CreateDirectory(folder + "S2/classes");
		// With the default brands and no folder, brand 0 becomes 1 while 7 stays. Given a folder
		// and a brand list holding only id 1, S2 moves to brand 1 and its scheme folder is
		// removed.
		Scheme("S1", "Old", brandId: 0);
		Scheme("S2", "Other", brandId: 7);
		Assert.Equal("1,7", Column(GetSchemes(true, new ArrayList()).Tables[0], "brandId"));
		Assert.True(Directory.Exists(folder + "S2"));
		Assert.Equal("1,1", Column(GetSchemes(true, new ArrayList(), brands: new List<LicBrand> { new LicBrand { BrandID = 1, Enabled = true } }, folder: folder).Tables[0], "brandId"));
		Assert.False(Directory.Exists(folder + "S2"));
	}
}
