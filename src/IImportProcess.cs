namespace ObviNo.Connectors45.BigCommerce
{
    using Realisable.Data.Transform;
    using Realisable.Utils.DTO;

    /// <summary>
    /// An import process that the writer creates for one import type.
    /// </summary>
    internal interface IImportProcess
    {
        /// <summary>
        /// Initialises the process with the transactions to push and the connector to push them to.
        /// </summary>
        void Initialise(string transformId, TransactionIterator iterator, eERPUpdateOperation updateOperation, eTransformErrorAction errorAction, ImportHelper helper, SystemConnectorDTO systemConnector, ITransformAuditController auditController);

        /// <summary>
        /// Pushes each transaction to the store.
        /// </summary>
        void CreateTransactions();
    }
}
