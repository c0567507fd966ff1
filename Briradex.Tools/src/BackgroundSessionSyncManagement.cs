/*
 * Tracks multi-company background transactions in one process-wide list, so that separate sessions
 * can share a single outcome. A caller creates a Transaction with StartTransaction, and others
 * find it by id with GetTransaction. Company names are registered with AddSession and numeric ids
 * with AddSessionId, and each company then moves through Running, Success or Error and finally
 * Ended. A coordinator reads AllSessionsSucceeded or AnySessionError and sets one commit or
 * rollback decision, which sessions read through MustCommitSession or MustRollbackSession.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
namespace Briradex.Tools
{
    public static class BackgroundSessionSyncManagement
    {
        /// <summary>
        /// This single static list is shared by every caller. A transaction leaves it when its
        /// last session has ended.
        /// </summary>
        static List<Transaction> _TransactionList = new List<Transaction>(5);

        public static Transaction StartTransaction(Guid transactionId)
        {
            Transaction transaction = new Transaction(transactionId);
            // Adding under the same lock that GetTransaction and EndSession use keeps the list
            // consistent while other callers search it or remove from it.
            lock (_TransactionList) _TransactionList.Add(transaction);
            return transaction;
        }

        public static Transaction GetTransaction(Guid transactionId)
        {
            lock (_TransactionList)
            {
                for (int i = 0; i < _TransactionList.Count; i++)
                {
                    // Returns the first match. StartTransaction does not check for duplicate ids, so a
                    // later transaction with the same id is not returned while the earlier one is listed.
                    if (_TransactionList[i].TransactionId == transactionId) return _TransactionList[i];
                }
            }
            // Null means no listed transaction has this id, including one that has already removed
            // itself after all its companies ended.
            return null;
        }

        /// <summary>
        /// Per-company states are Uninitialized, Running, Success, Error and Ended, while Commit
        /// and Rollback are used for the transaction-wide decision.
        /// </summary>
        public enum TransactionStates
        {
            Uninitialized = 0,
            New = 1,
            Running = 2,
            Success = 3,
            Error = 4,
            Rollback = 5,
            Commit = 7,
            Ended = 9
        }

        public class Transaction
        {
            public Byte[] RecordData { get; set; }
            /// <summary>
            /// Only CommitAllSessions and RollbackAllSessions change this field; until one of them
            /// is called, both MustCommitSession and MustRollbackSession return false.
            /// </summary>
            TransactionStates _AllSessionsState = TransactionStates.Uninitialized;
            public Guid TransactionId { get; set; }
            bool _AllSessionsStarted=false;
            /// <summary>
            /// Maps each company name to its own state; dictionary keys are unique, so a company
            /// has exactly one current state.
            /// </summary>
            Dictionary<string, TransactionStates> Companies { get; set; }
            List<int> Sessions { get; set; }
            public Dictionary<string, string> Errors { get; private set; }

            public Transaction(Guid transactionId)
            {
                this.TransactionId = transactionId;
                this.Companies = new Dictionary<string, TransactionStates>(3);
                this.Errors = new Dictionary<string, string>(1);
                Sessions = new List<int>(3);
            }

            /// <summary>
            /// This flag is set by the caller, not derived from Companies; AllSessionsSucceeded
            /// reports false while it is unset, even if every registered company is already in
            /// Success.
            /// </summary>
            public bool AllSessionsStarted
            {
                get
                {
                    return this._AllSessionsStarted;
                }

                set
                {
                    this._AllSessionsStarted = value;
                }
            }

            
            public bool MustRollbackSession
            {
                get
                {
                    return _AllSessionsState == TransactionStates.Rollback;
                }
            }

            public bool MustCommitSession
            {
                get
                {
                    return _AllSessionsState == TransactionStates.Commit;
                }
            }

            /// <summary>
            /// A duplicate name returns false and leaves that company's current state unchanged.
            /// </summary>
            public bool AddSession(string companyName)
            {
                if (!this.Companies.ContainsKey(companyName)) //Prevents duplicate Session names.
                {
                    this.Companies.Add(companyName, TransactionStates.Uninitialized);
                    return true;
                }
                return false;
            }

            public bool AddSessionId(int sessionId)
            {
                if (!this.Sessions.Contains(sessionId))
                {
                    Sessions.Add(sessionId);
                    return true;
                }
                return false;
            }

            /// <summary>
            /// Returns the transaction's own list, so a caller that adds to or removes from it
            /// changes the transaction's session ids.
            /// </summary>
            public List<int> SessionIds
            {
                get
                {
                    return Sessions;
                }
            }

            /// <summary>
            /// Assigning through the indexer adds a company that was never registered with
            /// AddSession instead of throwing; FinalizeSession, ErrorSession and EndSession behave
            /// the same way.
            /// </summary>
            public bool StartSession(string companyName)
            {
                this.Companies[companyName] = TransactionStates.Running;
                return true;
            }

            public bool FinalizeSession(string companyName)
            {
                this.Companies[companyName] = TransactionStates.Success;
                return true;
            }

            public bool ErrorSession(string companyName, string errorMessage)
            {
                this.Companies[companyName] = TransactionStates.Error;
                // A company that reports an error again keeps its latest message.
                Errors[companyName] = errorMessage;
                return true;
            }

            public bool EndSession(string companyName)
            {
                this.Companies[companyName] = TransactionStates.Ended;
                // Once every session has ended, the transaction leaves the shared list.
                if (NoOfActiveSessions == 0)
                    lock (_TransactionList) _TransactionList.Remove(this);
                return true;
            }

            /// <summary>
            /// Commit and Rollback share one field, so whichever of the two methods is called last
            /// decides the outcome.
            /// </summary>
            public void CommitAllSessions()
            {
                _AllSessionsState = TransactionStates.Commit;
            }

            public void RollbackAllSessions()
            {
                _AllSessionsState = TransactionStates.Rollback;
            }

            /// <summary>
            /// Example: with A in Success and B in Running the result is false; once
            /// AllSessionsStarted is true and no company is registered at all, the loop never runs
            /// and the result is true.
            /// </summary>
            public bool AllSessionsSucceeded
            {
                get
                {
                    if (!this.AllSessionsStarted) return false;
                    for (int i = Companies.Count - 1; i >= 0; i--)
                    {
                        if (Companies.ElementAt(i).Value != TransactionStates.Success) return false;
                    }
                    return true;
                }
            }

            public bool AnySessionError
            {
                get
                {
                    for (int i = Companies.Count - 1; i >= 0; i--)
                    {
                        if (Companies.ElementAt(i).Value == TransactionStates.Error) return true;
                    }
                    return false;
                }
            }

            /// <summary>
            /// Every state other than Ended counts, including Uninitialized and Error; with A Ended
            /// and B in Error the count is 1, so the transaction stays listed until B also ends.
            /// </summary>
            public int NoOfActiveSessions
            {
                get
                {
                    int count = 0;
                    for (int i = Companies.Count - 1; i >= 0; i--)
                    {
                        if (Companies.ElementAt(i).Value != TransactionStates.Ended) count++;
                    }
                    return count;
                }
            }

            /// <summary>
            /// Builds one "name : state" line per company that has not ended, such as "A : Running"
            /// followed by a newline, and returns an empty string when every company has ended.
            /// </summary>
            public string ActiveBackgroundSessions
            {
                get
                {
                    StringBuilder builder = new StringBuilder();
                    for (int i = Companies.Count - 1; i >= 0; i--)
                    {
                        KeyValuePair<string, TransactionStates> pair = Companies.ElementAt(i);
                        if (pair.Value != TransactionStates.Ended) builder.Append(String.Format("{0} : {1}\n", pair.Key, pair.Value));
                    }
                    return builder.ToString();
                }
            }
        }
    }
}
