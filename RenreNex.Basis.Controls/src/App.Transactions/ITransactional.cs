using System;
using Microsoft.FSharp.Core;

namespace App.Transactions
{
    /// <summary>
    /// The end of a transaction: committed or rolled back.
    /// </summary>
    [Serializable]
    public class TransactionEventArgs : EventArgs
    {
        internal readonly bool committed;

        public TransactionEventArgs(bool committed)
        {
            this.committed = committed;
        }

        public bool IsCommitted()
        {
            return this.committed;
        }
    }

    /// <summary>
    /// What takes part in a transaction is told when it is committed or rolled back.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public interface ITransactional
    {
        void OnCommitted(TransactionEventArgs args);

        void OnRollback(TransactionEventArgs args);
    }
}
