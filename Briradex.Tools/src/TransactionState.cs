namespace Briradex.Tools
{
    // Specifies the state of the transaction.
    public enum TransactionState
    {
        /// <summary>
        /// Uninitialized is the first member, so it is the value zero and the default of an unset
        /// field.
        /// </summary>
        Uninitialized,  // The transaction is not initialized.
        New,            // The transaction is new.
        Running,        // The transanction is running.
        Success,        // The transation has completed successfully
        Error,          // The transaction was unsuccessful.
        Rollback,       // The transaction is rolling back all changes.
        /// <summary>
        /// Values are explicit: Commit is 7 and Ended is 9, so 6 and 8 are unused.
        /// </summary>
        Commit = 7,     // The transaction is committing all changes.
        Ended = 9       // The transaction has ended.
    }
}
