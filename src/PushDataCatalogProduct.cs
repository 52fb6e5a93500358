/*
 * Pushes one transformed record at a time into a store product, setting its inventory level and
 * inventory tracking. Each record first resolves a product id, taken directly from the mapped Id
 * or else looked up by SKU, then sends a product holding only that id and the fields present in
 * the record, and records the update in the audit. Failures are logged and either rethrown or
 * swallowed according to the configured error action.
 */
using System;
using Realisable.Data.Transform;
using Realisable.Log;
using Realisable.Resources;
using ObviNo.Connectors45.BigCommerce.Entities;

namespace ObviNo.Connectors45.BigCommerce
{
    class PushDataCatalogProduct : PushDataBase, IDisposable
    {
        private const string ENTITY_ID_FIELD = "Id";
		private const string SKU_FIELD = "Sku";
		private const string INVENTORY_LEVEL_FIELD = "InventoryLevel";
		private const string INVENTORY_TRACKING_FIELD = "InventoryTracking";
		
        #region Constructors

        public PushDataCatalogProduct()
        {
            ENTITY = "CatalogProduct";
            ENTITY_DESC = "Catalog Product";
        }

        #endregion

        #region Protected Methods

        protected override void CreateEntry(Transaction transaction)
        {
			try
			{
				// At least one of Id or Sku must be mappable, since one of them is needed to find
				// the product.
				if ( ! CanFieldBeSet(transaction, ENTITY_ID_FIELD) && ! CanFieldBeSet(transaction, SKU_FIELD) ) {
					throw new Exception("'Id' or 'Sku' must be mapped.");
				}

				int? id = GetProductId(transaction);
				// An Id that does not parse and a SKU with no match both end here, so the record
				// fails.
				if ( ! id.HasValue ) { throw new Exception("Unable to lookup product id."); }

				var product = new Product() {
					Id = id.Value
				};

				// An inventory level that does not parse as an integer is left out silently
				// instead of failing the record; e.g. "12" sets 12, while "12.5" leaves the level
				// unsent.
				if ( transaction.IsFieldSet(INVENTORY_LEVEL_FIELD) ) {
					string invLvlStr = transaction.GetValue<string>(INVENTORY_LEVEL_FIELD);
					int invLvl;
					if ( Int32.TryParse(invLvlStr, out invLvl) ) {
						product.InventoryLevel = invLvl;
					}
				}

				if ( transaction.IsFieldSet(INVENTORY_TRACKING_FIELD) ) {
					product.InventoryTracking = transaction.GetValue<string>(INVENTORY_TRACKING_FIELD);
				}

				_client.UpdateProduct(product);

				// The audit is only reached after the update call returns without throwing.
				_importHelper.AuditController.OnUpdate(_transformId, transaction);
			}
			catch (Exception ex)
			{
				string msg = "Error processing " + ENTITY_DESC + " record.";
				switch (_errorAction)
				{
					// Discard logs and rethrows so the whole run halts; Resave and Skip only log
					// and swallow the error.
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

        private void DisposeObj(IDisposable obj)
        {
            if (obj != null)
            {
                obj.Dispose();
                obj = null;
            }
        }

		#endregion

        #region IDisposable Support

        ~PushDataCatalogProduct()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Nothing is held that needs releasing, so both the finalizer and Dispose path do no work.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {

            }
        }

        /// <summary>
        /// Id takes precedence over Sku; e.g. Id "abc" with Sku "X1" fails the parse and falls back
        /// to a SKU lookup, and Id "42" returns 42 without any lookup.
        /// </summary>
        private int? GetProductId(Transaction transaction)
        {
            // Get the product id

            if ( CanFieldBeSet(transaction, ENTITY_ID_FIELD) ) {
                int id;
                if ( Int32.TryParse(transaction.GetValue(ENTITY_ID_FIELD).ToString(), out id) ) {
                    return id;
                }
            }

            if ( CanFieldBeSet(transaction, SKU_FIELD) ) {
                var product = _client.GetProductBySku(transaction.GetValue(SKU_FIELD).ToString());
                // A SKU with no matching product yields null, which the caller turns into an
                // error.
                if ( product != null ) {
                    return product.Id;
                }
            }

            return null;
        }
        #endregion
    }
}
