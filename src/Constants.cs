/*
 * Names shared by the connector pair: the pull reader and the push connector each get a display
 * name, an icon file and a metadata document, and three option keys name the order settings for
 * status, limit and starting id.
 */
namespace ObviNo.Connectors45.BigCommerce
{
    class Constants
    {
        public const string PULL_CONNECTOR_NAME = "BigCommerce Reader";
        public const string PULL_CONNECTOR_ICON = "BigCommerceLogo.bmp";
        public const string PULL_META_DOCUMENT = "PullMetaDocument.xml";


        /// <summary>
        /// The push connector uses the same icon file as the pull connector, so both show one logo.
        /// </summary>
        public const string PUSH_CONNECTOR_NAME = "BigCommerce Connector";
        public const string PUSH_CONNECTOR_ICON = "BigCommerceLogo.bmp";
        public const string PUSH_META_DOCUMENT = "PushMetaDocument.xml";

        public const string OPTION_ORDER_STATUS = "OptionOrderStatus";
        public const string OPTION_ORDER_LIMIT = "OptionOrderLimit";
        public const string OPTION_ORDER_STARTING_ID = "OptionOrderStartingId";
    }

    class ApplicationObject
    {
        public static ApplicationObject Create()
        {
            return new ApplicationObject();
        }

        public void Update()
        {
        }

        public string GetFieldValue(string field)
        {
            return string.Empty;
        }

        public void SetFieldValue(string field, object value)
        {
        }
    }
}
