namespace ObviNo.Connectors45.BigCommerce
{
    using Realisable.Connectors;
    using Realisable.Utils;
    using Realisable.Utils.DTO;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Text;

    /// <summary>
    /// Implementation of the <see cref="ICustomMetaExtender"/> interface.
    /// </summary>
    public class PushMetaExtender : ICustomMetaExtender
    {
        private SystemConnectorDTO _connectorSettings; // Current connector settings
        private MetaDataDocument _metaDocument; // Complete Meta Data Document
        private string _currentImportId; // Current Id used in meta document calls
        private Dictionary<string, bool> _updateFlag = new Dictionary<string, bool>(); // Dictionary of fields with their update ability

        /// <summary>
        /// Constructor for <see cref="PushMetaExtender"/> class.
        /// </summary>
        public PushMetaExtender()
        {
            // The metadata is loaded once per instance from the embedded PushMetaDocument.xml.
            _metaDocument = new MetaDataDocument(ResourceHelper.GetEmbeddedResource(Constants.PUSH_META_DOCUMENT, GetType().Assembly));
        }

        /// <summary>
        /// Gets the <see cref="Bitmap"/> to be used when displaying this particular connector.
        /// </summary>
        public Bitmap ConnectorBitmap
        {
            // Each read creates a new Bitmap, which the caller owns and should dispose.
            get { return new Bitmap(ResourceHelper.GetEmbeddedResource(Constants.PUSH_CONNECTOR_ICON, GetType().Assembly)); }
        }

        /// <summary>
        /// Gets or sets the <see cref="SystemConnectorDTO"/> this instance is currently using.
        /// </summary>
        public SystemConnectorDTO ConnectorSettings
        {
            get
            {
                return _connectorSettings;
            }
            set
            {
                // Settings are replaced only when the system id changes. Assigning new settings
                // with the same id keeps the first instance.
                if (_connectorSettings == null || _connectorSettings.SystemId != value.SystemId)
                    _connectorSettings = value;
            }
        }

        /// <summary>
        /// Gets a collection of field attribute names that are custom (i.e. used within reader and not found within the native application).
        /// </summary>
        public List<string> CustomFieldAttributes
        {
            get { return new List<string>(); }
        }

        /// <summary>
        /// Gets a collection of record attribute names that are custom (i.e. used within reader and not found within the native application).
        /// </summary>
        public List<string> CustomRecordAttributes
        {
            get { return new List<string>(); }
        }

        /// <summary>
        /// Gets or sets the current import identified to retrieve the meta data document for.
        /// </summary>
        public string ImportType
        {
            get { return _currentImportId; }
            set
            {
                _currentImportId = value;

                // Blank field descriptions are filled in on the shared metadata document, so the
                // change persists for later reads.
                foreach (RecordAttributes record in _metaDocument[_currentImportId])
                {
                    List<FieldAttributes> fields = record.Fields;

                    foreach (FieldAttributes fld in fields)
                    {
                        if (string.IsNullOrEmpty(fld.Description))
                        {
                            //Add in some spaces to make presentation look better
                            StringBuilder description = new StringBuilder();
                            char lastC = ' ';

                            foreach (char c in fld.Id)
                            {
                                // A space is added only at a lower-to-upper change, so "StatusId"
                                // becomes "Status Id" and "OrderID" becomes "Order ID".
                                if (char.IsLower(lastC) && char.IsUpper(c))
                                    description.Append(' ');
                                description.Append(c);
                                lastC = c;
                            }

                            fld.Description = description.ToString();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets the <see cref="MetaDataDocument"/> associated 
        /// with the current settings.
        /// </summary>
        public MetaDataDocument MetaDataDocument
        {
            get { return _metaDocument; }
        }

        /// <summary>
        /// Gets the list of <see cref="SystemImport"/> that this instance 
        /// has available to offer.
        /// </summary>
        public List<SystemImport> PermittedImports
        {
            get
            {
                // Throws until ConnectorSettings has been assigned.
                if (_connectorSettings == null)
                    throw new System.InvalidOperationException("SystemConnector has not been set.");

                return new List<SystemImport>(_metaDocument);
            }
        }

        /// <summary>
        /// Gets the name of the connector
        /// </summary>
        /// <param name="language">Language ISO name to get it in</param>
        /// <returns>Name of connector in specified language</returns>
        public string PrettifiedConnectorName(string language)
        {
            // This name differs from the reader's, so the two extenders show up as separate
            // connectors.
            return Constants.PUSH_CONNECTOR_NAME;
        }
    }
}
