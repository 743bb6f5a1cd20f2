/*
 * Keeps a money balance fed by league-tagged, categorized transactions, with totals, per-league
 * breakdowns, recent history and untyped save data; IWalletReader exposes only total earnings.
 */
using System.Collections.Generic;
using DORNEMEX;

namespace DORNEMEX.GameState
{
	public enum TransactionCategory
	{
		RACE_WINNINGS,
		SPONSORS,
		MERCH,
		TEAM_COSTS,
		/// <summary>
		/// EXPENSES_START aliases TEAM_COSTS (3), so team costs, parts and repair form the expense
		/// range, leaving race winnings, sponsors and merch before it; MAX is 6, the category
		/// count.
		/// </summary>
		EXPENSES_START = TEAM_COSTS,
		PARTS,
		REPAIR,
		MAX
	}

	public interface IWalletReader
	{
		int GetTotalEarnings();
	}

	public interface IWallet
	{
		int GetBalance();
		void AddTransaction(LeagueId league, int amt, TransactionCategory category, string description);
		int GetTotalEarnings();
		int CalculateMoneySum(int valueA, int valueB);
		List<LeagueAccountingBreakdown> GetAccountingBreakdowns();
		List<Transaction> GetRecentTransactions();

		object GetSaveData();
		bool NotifyLoad(object data);
	};
}
