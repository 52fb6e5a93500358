namespace ObviNo.Connectors45.BigCommerce
{
    using Realisable.Connectors;
    using Realisable.Utils;

    /// <summary>
    /// Gathers the reader's metadata.
    /// </summary>
    internal static class PullConnectorMetaGatherer
    {
        /// <summary>
        /// Loads the reader's <see cref="MetaDataDocument"/> from its embedded document.
        /// </summary>
        public static MetaDataDocument RetrieveMetaDocument()
        {
            return new MetaDataDocument(ResourceHelper.GetEmbeddedResource(Constants.PULL_META_DOCUMENT, typeof(PullConnectorMetaGatherer).Assembly));
        }
    }
}
