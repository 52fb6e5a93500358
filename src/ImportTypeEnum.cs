namespace ObviNo.Connectors45.BigCommerce
{
    /// <summary>
    /// The writer's import types, by the names the transform options hold.
    /// </summary>
    internal enum ImportTypeEnum
    {
        SalesInvoice,
        CatalogProduct,
        CatalogProductVariant
    }
}
