namespace ObviNo.Connectors45.BigCommerce
{
    using System;
    using Realisable.JobDefinition;
    using Realisable.Data.Transform;
    using Realisable.Resources;
    using Realisable.Utils.DTO;
    using Realisable.Log;

    /// <summary>
    /// Implementation of the <see cref="ITransformProcess"/> interface.
    /// </summary>
    public class PushDataInterop : ITransformProcess, IDisposable
    {
        private TransformDefinition _transformDef;
        private TransactionIterator _iterator;
        private bool _testMode;
        private eTransformErrorAction _errAction;
        private eERPUpdateOperation _updateOperation;
        private SystemConnectorDTO _system;
        private ITransformAuditController _auditController;
        
        /// <summary>
        /// Initialise this interface
        /// </summary>
        /// <param name="transformDef">A <see cref="TransformDefinition"/> containing the transform details
        ///  from the workspace.</param>
        /// <param name="iterator">A <see cref="TransactionIterator"/> object containing the transaction records to process.</param>
        /// <param name="testMode">A value indicating whether this import process is in test mode (true) or live (false).</param>
        /// <param name="errAction">The action that the process should take when an error encountered.</param>
        /// <param name="updateOperation">The Update operation to perform.</param>
        /// <param name="system">A <see cref="SystemConnectorDTO"/> object containing system connector information
        /// such as the native database connection details.</param>
        /// <param name="auditController">The transformation audit controller.</param>
        public void Initialise(TransformDefinition transformDef, TransactionIterator iterator, bool testMode, eTransformErrorAction errAction, eERPUpdateOperation updateOperation, SystemConnectorDTO system, ITransformAuditController auditController)
        {
            _transformDef = transformDef;
            _iterator = iterator;
            _testMode = testMode;
            _errAction = errAction;
            _updateOperation = updateOperation;
            _system = system;
            _auditController = auditController;
        }

        /// <summary>
        /// Direct the iterator of Transactions to the interop layer to be processed
        /// </summary>
        public void Process()
        {
            IImportProcess importProcess = null;

            try
            {
                // Build an assistant class with supporting methods (e.g. decimal two place rounding method).
                ImportHelper helper = new ImportHelper(_transformDef.TransformId, _auditController);

                // Create the requested import process
                importProcess = CreateImportObject();
                // A new helper is built per Process call, sharing the transform id and audit
                // controller with the import process.
                importProcess.Initialise(_transformDef.TransformId, _iterator, _updateOperation, _errAction, helper, _system, _auditController);
                importProcess.CreateTransactions();
            }
            finally
            {
                // Runs even when CreateTransactions throws, for example when the Discard error
                // action rethrows.
                if (importProcess != null && importProcess is IDisposable)
                {
                    ((IDisposable)importProcess).Dispose();
                    importProcess = null;
                }
            }
        }

        /// <summary>
        /// Class destructor
        /// </summary>
        ~PushDataInterop()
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
            // After an explicit Dispose, the finalizer is suppressed and never runs.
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

        /// <summary>
        /// Creates the matching import object based on the ImportId passed to the createprocesslayer through the <see cref="TransformDefinition"/>.
        /// </summary>
        /// <returns>An import process object.</returns>
        private IImportProcess CreateImportObject()
        {
            // A value that is not an ImportTypeEnum name throws before any transaction is read.
            ImportTypeEnum importId = Converter.ConvertTo<ImportTypeEnum>(_transformDef.Options.GetProperty<string>(GlobalResources.SYS_CONNECT_TRAN_TYPE_OPT));

            switch (importId)
            {
                case ImportTypeEnum.SalesInvoice:
                    return new PushDataSalesInvoice();

                case ImportTypeEnum.CatalogProduct:
                    return new PushDataCatalogProduct();

                case ImportTypeEnum.CatalogProductVariant:
                    return new PushDataCatalogProductVariant();

                default:
                    throw new NotImplementedException(string.Format("We do not support Import Type '{0}'", importId));
            }
        }
    }
}
