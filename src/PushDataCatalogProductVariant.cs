/*
 * Pushes one transformed record at a time into a store product variant, updating its inventory
 * level. The record's variant id and product id are both required and together name the variant to
 * update, and each of the three values must parse as an integer or the record fails. A successful
 * update is recorded in the audit; failures are logged and either rethrown or swallowed according
 * to the configured error action.
 */
using System;
using Realisable.Data.Transform;
using Realisable.Log;
using Realisable.Resources;
using ObviNo.Connectors45.BigCommerce.Entities;

namespace ObviNo.Connectors45.BigCommerce
{
    class PushDataCatalogProductVariant : PushDataBase, IDisposable
    {
        private const string ENTITY_ID_FIELD = "Id";
        private const string PRODUCT_ID_FIELD = "ProductId";
		private const string INVENTORY_LEVEL_FIELD = "InventoryLevel";
		
        #region Constructors

        public PushDataCatalogProductVariant()
        {
            ENTITY = "CatalogProductVariant";
            ENTITY_DESC = "Catalog Product Variant";
        }

        #endregion

        #region Protected Methods

        protected override void CreateEntry(Transaction transaction)
        {
			try
			{
				// Both ids must be mappable, since the update path names the product and the
				// variant.
				if ( ! CanFieldBeSet(transaction, ENTITY_ID_FIELD) || ! CanFieldBeSet(transaction, PRODUCT_ID_FIELD) ) {
					throw new Exception("'Id' and 'ProductId' must be mapped.");
				}

                var idStr = transaction.GetValue<string>(ENTITY_ID_FIELD);
                var productIdStr = transaction.GetValue<string>(PRODUCT_ID_FIELD);
                // InventoryLevel is read without checking that it is set, so an unmapped or empty
                // value fails the parse below.
                var invLvlStr = transaction.GetValue<string>(INVENTORY_LEVEL_FIELD);

                var variant = new Variant();

                int id;
                if ( Int32.TryParse(idStr, out id) ) {
                    variant.Id = id;
                }
                else {
                    throw new Exception("Value in 'Id' (" + idStr + ") cannot be converted to integer.");
                }

                int productId;
                if ( Int32.TryParse(productIdStr, out productId) ) {
                    variant.ProductId = productId;
                }
                else {
                    throw new Exception("Value in 'ProductId' (" + productIdStr + ") cannot be converted to integer.");
                }

                int invLvl;
                // Unlike the product push, an inventory level that does not parse fails the whole
                // record; e.g. "7" sets 7, but "7 units" throws.
                if ( Int32.TryParse(invLvlStr, out invLvl) ) {
                    variant.InventoryLevel = invLvl;
                }
                else {
                    throw new Exception("Value in 'InventoryLevel' (" + invLvlStr + ") cannot be converted to integer.");
                }

				// The variant sent holds only Id, ProductId and InventoryLevel, so other variant
				// fields stay unchanged in the request.
				_client.UpdateProductVariant(variant);

				// The audit is only reached after the update call returns without throwing.
				_importHelper.AuditController.OnUpdate(_transformId, transaction);
			}
			catch (Exception ex)
			{
				string msg = "Error processing " + ENTITY_DESC + " record.";
				switch (_errorAction)
				{
					// Discard logs and rethrows, halting the caller; Skip only logs and swallows
					// the error.
					case eTransformErrorAction.Discard:
						_importHelper.LogError(transaction, ex, string.Format("{0}  The entry will be discarded.", msg));
						throw;
					// Resave only logs and returns; any re-save would have to come from the caller,
					// since nothing here repeats the call.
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

        ~PushDataCatalogProductVariant()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Nothing is held that needs releasing, so the disposing branch is empty.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {

            }
        }

        #endregion
    }
}
