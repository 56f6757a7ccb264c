/*
 * Shared enums: table names that are used unchanged as SQL table names, poll kinds, and the order
 * in which fetch URLs are tried.
 */
namespace AutoprovConsts
{
	public enum dbTables { ninja_configuration, ninja_agents, ninja_autoprovSchemes, ninja_autoprovParams, ninja_accounts, ninja_credentials }
	
	public enum Polls { NoPoll = 0, NewPoll = 1, OldPoll = 2 }
	
	public enum fetchUrlSequence { PrimaryFirst = 0, SecondaryFirst = 1 }
}
