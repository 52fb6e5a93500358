namespace ObviNo.Connectors45.BigCommerce
{
    using Realisable.Data.Transform;
    using Realisable.Log;
    using Realisable.Resources;
    using System;

    /// <summary>
    /// Implementation of <see cref="PushDataBase"/> for processing Sales Invoices.
    /// </summary>
    internal class PushDataSalesInvoice : PushDataBase, IDisposable
    {
        /// <summary>
        /// Names of the transaction fields CreateEntry reads. Both are required for every record.
        /// </summary>
        private const string ENTITY_ID_FIELD = "OrderId";
        private const string STATUS_ID_FIELD = "StatusId";

        /// <summary>
        /// default constructor
        /// </summary>
        public PushDataSalesInvoice()
            : base()
        {
            // ENTITY must equal the TransactionId of the first transaction, which the base class
            // checks.
            ENTITY = "SalesInvoice";
            ENTITY_DESC = "Sales Invoice";
        }

        /// <summary>
        /// Updates the status of the order referenced by the transaction in the native application.
        /// </summary>
        /// <param name="transaction">The transaction containing the data to be written to the native application.</param>
        protected override void CreateEntry(Transaction transaction)
        {
            try
            {
                // Double check our required fields are set
                if (!CanFieldBeSet(transaction, ENTITY_ID_FIELD))
                    throw new Exception(string.Format("'{0}' field not set.", ENTITY_ID_FIELD));
                
                // Both fields are checked before either is parsed, so a missing field is reported
                // by name.
                if (!CanFieldBeSet(transaction, STATUS_ID_FIELD))
                    throw new Exception(string.Format("'{0}' field not set.", STATUS_ID_FIELD));

                // Gets field
                string idStr = transaction.GetValue<string>(ENTITY_ID_FIELD);
                string statusStr = transaction.GetValue<string>(STATUS_ID_FIELD);

                // Sets field and perform conversions
                int id;
                // Only whole numbers in int range parse. "12.0" or a value above 2147483647 fails
                // with the message below.
                if (Int32.TryParse(idStr, out id))
                {
                    int statusId;
                    if (Int32.TryParse(statusStr, out statusId))
                    {
                        _client.UpdateOrderStatus(id, statusId);
                        // OnUpdate is reported only after UpdateOrderStatus returns without
                        // throwing.
                        _importHelper.AuditController.OnUpdate(_transformId, transaction);
                    }
                    else
                        throw new Exception(string.Format("Unable to parse '{0}' field to integer.", STATUS_ID_FIELD));
                }
                else
                    throw new Exception(string.Format("Unable to parse '{0}' field to integer.", ENTITY_ID_FIELD));
            }
            catch (Exception ex)
            {
                string msg = string.Format("Error processing {0} record.", ENTITY_DESC);

                // Discard logs and rethrows, which ends the CreateTransactions loop so the
                // remaining transactions are not processed. Resave and Skip log and continue with
                // the next transaction. Any other action continues without logging.
                switch (_errorAction)
                {
                    case eTransformErrorAction.Discard:
                        _importHelper.LogError(transaction, ex, string.Format("{0}  The entry will be discarded.", msg));
                        throw;

                    case eTransformErrorAction.Resave:
                        _importHelper.LogError(transaction, ex, string.Format("{0}  The entry will attempt to re-save.", msg));
                        break;

                    case eTransformErrorAction.Skip:
                        _importHelper.LogError(transaction, ex, string.Format("{0}  The entry will be discarded.", msg));
                        break;
                }
            }
        }

        /// <summary>
        /// Disposes of the object instance.
        /// </summary>
        /// <param name="obj">The object to dispose and clear reference if not null</param>
        private void DisposeObj(IDisposable obj)
        {
            if (obj != null)
            {
                obj.Dispose();
                obj = null;
            }
        }

        /// <summary>
        /// Class destructor
        /// </summary>
        ~PushDataSalesInvoice()
        {
            // The finalizer passes false, so managed objects are left alone on that path.
            Dispose(false);
        }

        /// <summary>
        /// Performs the process of disposing of this object and its children.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes of this Object using the standard dispose pattern.
        /// </summary>
        /// <param name="disposing">A <see cref="Boolean"/> value indicating whether 
        /// this call to dispose is the result of a garbage collector finalisation call (false) 
        /// or is a direct call from a consumer of this object (true).</param>
        protected virtual void Dispose(Boolean disposing)
        {
            if (disposing)
            {
                // Performs disposing calls within this method
            }
        }
    }
}
