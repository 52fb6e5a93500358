namespace ObviNo.Connectors45.BigCommerce
{
    using Realisable.Data.Transform;
    using Realisable.Resources;
    using Realisable.Utils.DTO;
    using System;

    /// <summary>
    /// Base class for all import entity classes
    /// </summary>
    internal class PushDataBase : IImportProcess
    {
        /// <summary>
        /// Fields are filled by Initialise, which must be called before CreateTransactions.
        /// </summary>
        protected string _transformId;
        protected TransactionIterator _iterator;
        protected eERPUpdateOperation _updateOperation;
        protected eTransformErrorAction _errorAction;
        protected ImportHelper _importHelper;
        protected SystemConnectorDTO _systemConnector;
        protected ITransformAuditController _auditController;
        protected Client _client;
        
        /// <summary>
        /// Entity name
        /// </summary>
        protected string ENTITY { get; set; }

        /// <summary>
        /// Entity description
        /// </summary>
        protected string ENTITY_DESC { get; set; }

        /// <summary>
        /// Initialises this <see cref="IImportProcess"/> object.
        /// </summary>
        /// <param name="transformId">The identifying name of the transform being used for the process.</param>
        /// <param name="iterator">The <see cref="TransactionIterator"/> object containing the transactions to be processed.</param>
        /// <param name="updateOperation">The Update operation to perform.</param>
        /// <param name="errorAction">The action that should be taken when an error occurs.</param>
        /// <param name="helper">An <see cref="ImportHelper"/> object containing any necessary helper methods.</param>
        /// <param name="systemConnector">A <see cref="SystemConnectorDTO"/> that contains the connector being used for the import.</param>
        /// <param name="auditController">The transformation audit controller.</param>
        public void Initialise(string transformId, TransactionIterator iterator, eERPUpdateOperation updateOperation, eTransformErrorAction errorAction, ImportHelper helper, SystemConnectorDTO systemConnector, ITransformAuditController auditController)
        {
            _transformId = transformId;
            _iterator = iterator;
            _updateOperation = updateOperation;
            _errorAction = errorAction;
            _importHelper = helper;
            _systemConnector = systemConnector;
            _auditController = auditController;
            // Each import process builds its own client from the connector settings.
            _client = new Client(systemConnector);
        }

        /// <summary>
        /// Creates transactions in the .net application that matches the line information in the <see cref="TransactionIterator"/>.
        /// </summary>
        public void CreateTransactions()
        {
            // End of file?
            if (!_iterator.EOF)
            {
                // The count is used only to check the first transaction.
                int count = 0;

                // While we still have transactions...
                while (_iterator.Read()) 
                {
                    //Get the current transactions
                    Transaction tran = _iterator.Item();

                    // Do some basic interogation
                    if (count == 0)
                    {
                        // Only the first transaction's id is checked against ENTITY, and later
                        // ones are not. A mismatch aborts the whole import before anything is
                        // processed.
                        if (tran.TransactionId != ENTITY)
                            throw new Exception(string.Format("Invalid Data Structure. The {0} Import does not contain a [{1}] record.", ENTITY_DESC, ENTITY));
                    }

                    // OnProcess is reported before CreateEntry, so the audit records the
                    // transaction even if the entry then fails.
                    _importHelper.AuditController.OnProcess(_transformId, tran);
                    CreateEntry(tran);
                    count++;
                }
            }
        }

        /// <summary>
        /// Creates an entry within the .net application for the transaction record passed in.
        /// </summary>
        /// <param name="transaction">A transaction record containing the information to create the entry with.</param>
        protected virtual void CreateEntry(Transaction transaction)
        {
            // Derived classes must override this. The base version always throws.
            throw new NotImplementedException("Virtual function 'CreateEntry' should be overriden in derived class.");
        }

        /// <summary>
        /// Checks to see if the <see cref="Transaction"/> has a valid field that contains data.
        /// </summary>
        /// <param name="transaction">The <see cref="Transaction"/> to check.</param>
        /// <param name="fieldName">The name of the field to check.</param>
        /// <returns>true is valid, false if not.</returns>
        protected bool CanFieldBeSet(Transaction transaction, string fieldName)
        {
            // Unlike the ImportHelper check, this one does not reject ArrayList values.
            return transaction.HasField(fieldName) && transaction.IsFieldSet(fieldName);
        }
    }
}
