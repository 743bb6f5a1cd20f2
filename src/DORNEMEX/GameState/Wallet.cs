/*
 * Tracks money per league and per transaction category, plus a rolling list of the 20 most recent
 * transactions. The constructor creates one ledger for each valid league; each new transaction
 * goes into the recent list and, if its league has a ledger, into that ledger's category slot.
 * Balances and earnings are summed from the ledgers on each call rather than stored. Save and load
 * go through saveable copies, and loading merges ledgers by league while replacing the recent
 * list.
 */
using System.Collections.Generic;
using DORNEMEX.Types;
using UnityEngine;

namespace DORNEMEX.GameState
{
    public class Wallet : IWallet, IWalletReader
    {
        /// <summary>
        /// Cap used by per-league balances, earnings and CalculateMoneySum.
        /// </summary>
        private const int MAX_MONEY = 999999999;
        private const int MAX_RECENT_TRANSACTIONS = 20;

        /// <summary>
        /// Running totals for one league, one int per transaction category.
        /// </summary>
        private class LeagueLedger
        {
            public class LeagueLedgerSaveable
            {
                public LeagueId league;
                /// <summary>
                /// Indexed by category enum value, as in the live ledger.
                /// </summary>
                public int[] balances;
            }
            LeagueId m_league_id;
            private int[] m_category_balances;

            private void initialize_data(LeagueId leagueId)
            {
                m_league_id = leagueId;
                // One slot per category below MAX; the category's enum value is its index here.
                m_category_balances = new int[(int)TransactionCategory.MAX];
                for (int i = 0; i < m_category_balances.Length; i++)
                {
                    m_category_balances[i] = 0;
                }
            }

            private void adjust_amount(TransactionCategory category, int amount)
            {
                m_category_balances[(int)category] += amount;
            }

            public LeagueLedger(LeagueId league_id)
            {
                initialize_data(league_id);
            }

            /// <summary>
            /// Takes the saved array's length, which may differ from the current number of
            /// categories.
            /// </summary>
            public LeagueLedger(LeagueLedgerSaveable saveable)
            {
                m_league_id = saveable.league;
                m_category_balances = new int[saveable.balances.Length];
                for (int i = 0; i < saveable.balances.Length; i++)
                {
                    m_category_balances[i] = saveable.balances[i];
                }
            }

            /// <summary>
            /// Sums the first MAX category slots, then passes the total through iMin with
            /// MAX_MONEY.
            /// </summary>
            public int GetBalance()
            {
                int total = 0;
                for (int i = 0; i < (int)TransactionCategory.MAX; i++)
                {
                    total += m_category_balances[i];
                }
                return DORNEMEXMath.iMin(total, MAX_MONEY);
            }

            /// <summary>
            /// The transaction's signed amount is added straight to its category slot.
            /// </summary>
            public void AddTransaction(Transaction transaction)
            {
                adjust_amount(transaction.GetTransactionCategory(), transaction.GetTransactionAmount());
            }

            /// <summary>
            /// Only categories below EXPENSES_START count, so earning categories must come first in
            /// the enum.
            /// </summary>
            public int GetTotalEarnings()
            {
                int total = 0;
                for (int i = 0; i < (int)TransactionCategory.EXPENSES_START; i++)
                {
                    total += m_category_balances[i];
                }

                // A total above MAX_MONEY becomes MAX_MONEY, e.g. 1000000500 becomes 999999999.
                return clamp_to_max(total);
            }

            public LeagueId GetLeague()
            {
                return m_league_id;
            }

            public LeagueAccountingBreakdown GetLedgerBreakdown()
            {
                return new LeagueAccountingBreakdown(m_league_id, m_category_balances);
            }

            /// <summary>
            /// Copies the array so later transactions don't change an already-built save object.
            /// </summary>
            public LeagueLedgerSaveable GetLeagueLedgerSaveable()
            {
                LeagueLedgerSaveable save = new LeagueLedgerSaveable();
                save.league = m_league_id;
                save.balances = new int[m_category_balances.Length];
                for(int i = 0; i < m_category_balances.Length; i++)
                {
                    save.balances[i] = m_category_balances[i];
                }
                return save;
            }
        }

        /// <summary>
        /// Plain container for serialization; NotifyLoad only accepts this exact type.
        /// </summary>
        private class WalletSaveable
        {
            public List<Transaction.TransactionSaveable> recentTransactions;
            public List<LeagueLedger.LeagueLedgerSaveable> leagueLedgers;
        }

        /// <summary>
        /// Oldest first; AddTransaction appends at the end and trims from index 0.
        /// </summary>
        private List<Transaction> m_recent_transactions;
        private List<LeagueLedger> m_league_ledgers;
 
        /// <summary>
        /// Negative values are also mapped to MAX_MONEY, which catches int overflow: 900000000 +
        /// 1500000000 wraps negative and returns 999999999.
        /// </summary>
        private static int clamp_to_max(int m)
        {
            if (m < 0 || m > MAX_MONEY)
            {
                return MAX_MONEY;
            }
            return m;
        }

        /// <summary>
        /// Each league's earnings are capped, but the sum across leagues is not.
        /// </summary>
        private int get_total_earnings()
        {
            int earnings = 0;
            for (int i = 0; i < m_league_ledgers.Count; i++)
            {
                earnings += m_league_ledgers[i].GetTotalEarnings();
            }
            return earnings;
        }

        /// <summary>
        /// Per-league balances are capped, but this cross-league total is not.
        /// </summary>
        int IWallet.GetBalance()
        {
            int total = 0;
            for (int i = 0; i < m_league_ledgers.Count; i++)
            {
                total += m_league_ledgers[i].GetBalance();
            }
            return total;
        }

        void IWallet.AddTransaction(LeagueId league, int amt, TransactionCategory category, string description)
        {
            Transaction newTransaction = new Transaction(league, category, amt, description);

            // Append first, then trim: the 21st transaction pushes out the oldest, keeping at most
            // 20.
            m_recent_transactions.Add(newTransaction);
            if (m_recent_transactions.Count > MAX_RECENT_TRANSACTIONS)
            {
                m_recent_transactions.RemoveAt(0);
            }

            // A league with no ledger still shows the transaction in the recent list but leaves
            // every balance unchanged.
            int i = m_league_ledgers.FindIndex(ll => ll.GetLeague() == league);
            if(i >= 0)
            {
                m_league_ledgers[i].AddTransaction(newTransaction);
            }
        }

        int IWallet.GetTotalEarnings()
        {
            return get_total_earnings();
        }


        /// <summary>
        /// Only leagues that LeagueManager reports as available are included, in ledger order.
        /// </summary>
        List<LeagueAccountingBreakdown> IWallet.GetAccountingBreakdowns()
        {
            List<LeagueAccountingBreakdown> breakdowns = new List<LeagueAccountingBreakdown>();
            for(int i = 0; i < m_league_ledgers.Count; i++)
            {
                if(LeagueManager.Instance.LeagueIsAvailable(m_league_ledgers[i].GetLeague()))
                {
                    breakdowns.Add(m_league_ledgers[i].GetLedgerBreakdown());
                }
            }
            return breakdowns;
        }

        /// <summary>
        /// Returns a new list, newest first.
        /// </summary>
        List<Transaction> IWallet.GetRecentTransactions()
        {
            List<Transaction> transactions = new List<Transaction>();

            for (int i = m_recent_transactions.Count - 1; i >= 0; i--)
            {
                transactions.Add(m_recent_transactions[i]);
            }

            return transactions;
        }

        /// <summary>
        /// Adds the two values, then applies clamp_to_max, so an overflowing sum returns MAX_MONEY.
        /// </summary>
        int IWallet.CalculateMoneySum(int valueA, int valueB)
        {
            return clamp_to_max(valueA + valueB);
        }

        int IWalletReader.GetTotalEarnings()
        {
            return get_total_earnings();
        }

        #region ISaveableComponent
        /// <summary>
        /// Builds separate saveable objects, so the returned data does not change as the wallet
        /// changes.
        /// </summary>
        public object GetSaveData()
        {
            WalletSaveable save = new WalletSaveable();

            //Transactions
            save.recentTransactions = new List<Transaction.TransactionSaveable>();
            for (int i = 0; i < m_recent_transactions.Count; i++)
            {
                save.recentTransactions.Add(m_recent_transactions[i].GetTransactionSaveable());
            }

            //League ledgers
            save.leagueLedgers = new List<LeagueLedger.LeagueLedgerSaveable>();
            for(int j = 0; j < m_league_ledgers.Count; j++)
            {
                save.leagueLedgers.Add(m_league_ledgers[j].GetLeagueLedgerSaveable());
            }

            return save;
        }

        /// <summary>
        /// Null or any type other than WalletSaveable returns false and leaves the wallet
        /// unchanged.
        /// </summary>
        public bool NotifyLoad(object data)
        {
            if(data == null)
            {
                return false;
            }

            WalletSaveable save;
            if (data is WalletSaveable)
            {
                save = (WalletSaveable)data;
            }else
            {
                return false;
            }

            //Load league ledgers
            for (int j = 0; j < save.leagueLedgers.Count; j++)
            {
                // Saved ledgers replace existing ones for the same league, and unknown leagues are
                // appended; ledgers absent from the save keep their current balances.
                int index = m_league_ledgers.FindIndex(ll => ll.GetLeague() == save.leagueLedgers[j].league);
                if (index > -1)
                {
                    m_league_ledgers[index] = new LeagueLedger(save.leagueLedgers[j]);
                }else
                {
                    m_league_ledgers.Add(new LeagueLedger(save.leagueLedgers[j]));
                }
            }

            //Load recent transactions
            m_recent_transactions = new List<Transaction>();
            // The recent list is replaced outright and not trimmed here, so it can exceed 20
            // entries until the next AddTransaction.
            for (int i = 0; i < save.recentTransactions.Count; i++)
            {
                Transaction.TransactionSaveable save_trans = save.recentTransactions[i];
                m_recent_transactions.Add(new Transaction(save_trans.leagueId, save_trans.transactionCategory, save_trans.amount, save_trans.description));
            }

            return true;
        }
        #endregion

        /// <summary>
        /// Ledgers exist only for leagues valid at construction; transactions for other leagues
        /// never reach a ledger unless a load adds one.
        /// </summary>
        public Wallet()
        {
            //Initialize league ledgers
            m_league_ledgers = new List<LeagueLedger>();

            LeagueManager.ForAllValidLeagues(l =>
            {
                m_league_ledgers.Add(new LeagueLedger(l));
            });

            m_recent_transactions = new List<Transaction>();
        }
    }

}
