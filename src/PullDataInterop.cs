using Realisable.Connectors;
using Realisable.Data.Transform;
using Realisable.Utils.DTO;
using Realisable.JobDefinition;
using System;
using System.Collections.Generic;
using System.Xml;

namespace ObviNo.Connectors45.BigCommerce
{
    /// <summary>
    /// Implementation of the <see cref="IReader"/> interface
    /// </summary>
    public class PullDataInterop : IReader
    {
        /// <summary>
        /// All fetched records are held in memory as one XML document. The stack tracks nesting:
        /// the bottom entry is the /Records root, MoveChild pushes and MoveParent pops.
        /// </summary>
        private readonly XmlDocument _data = new XmlDocument();
        private readonly Stack<ReaderPositionState> _readerState = new Stack<ReaderPositionState>();
        private Client _client;
        private string _readerOptionOrderStatus;
        private string _readerOptionOrderLimit;
        private string _readerOptionOrderStartingId;

        /// <summary>
        /// Initialises this <see cref="IReader"/> object.
        /// </summary>
        /// <param name="transformDef">The <see cref="TransformDefinition"/> associated with this import.</param>
        /// <param name="testMode">Indicates if this is a test run (true) or actual run (false).</param>
        /// <param name="system">THhe <see cref="SystemConnectorDTO"/> object retrieved from the Transformation database.</param>
        public void Initialise(TransformDefinition transformDef, bool testMode, SystemConnectorDTO system)
        {
            // The import type option decides which data set is fetched.
            string importId = transformDef.Options.GetProperty(Realisable.Resources.GlobalResources.SYS_CONNECT_TRAN_TYPE_OPT);

            _client = new Client(system);
            // Options must be read before the document is opened, because the fetch passes them to
            // the client.
            GetReaderOptions(transformDef);
            OpenDataDocument(importId);
        }

        /// <summary>
        /// Opens a connection to the underlying data within the data structure setup by this <see cref="IReader"/> object.
        /// </summary>
        /// <param name="importId">The associated import id to get the data for</param>
        private void OpenDataDocument(string importId)
        {
            TraceWriter.Write(string.Format("PullDataInterop.OpenDataDocument({0})", importId));

            string result = string.Empty;

            // Only "Order" is supported. Any other import type throws during Initialise, before
            // any data is read.
            switch (importId)
            {
                case "Order":
                    result = _client.XmlDocumentOrders(_readerOptionOrderStatus, _readerOptionOrderLimit, _readerOptionOrderStartingId);
                    break;
                default:
                    throw new NotImplementedException(string.Format("We do not support Import Type '{0}'", importId));
            }

            _data.LoadXml(result);
            // If the response has no /Records root, an empty state is pushed and RecordCount
            // returns 0.
            PushReaderState(_data.SelectSingleNode("/Records"));
        }

        /// <summary>
        /// Retrieves the values from underlying data structure based on the field Ids passed in.
        /// </summary>
        /// <param name="fieldIds">Field Ids to use to retrieve the values from underlying data structure.</param>
        /// <returns>An array of values corresponding to the field Ids indicated.</returns>
        public string[] GetValues(ref string[] fieldIds)
        {
            // CurrentNode is null until MoveNext has been called once, because the position starts
            // at -1.
            XmlNode node = _readerState.Peek().CurrentNode;
            string[] values = new string[fieldIds.Length];

            for (int i = 0; i < fieldIds.Length; i++)
            {
                string fieldId = fieldIds[i];
                // Field ids go into the XPath literal as they stand, so they must not contain a
                // single quote.
                XmlNode fieldNode = node.SelectSingleNode("Field[@name='" + fieldId + "']");

                // A field missing from the record leaves null at that index. The result stays
                // parallel to fieldIds.
                if (fieldNode != null)
                    values[i] = fieldNode.Attributes["value"].Value;
            }

            return values;
        }

        /// <summary>
        /// Repositions the underlying data recordset to a child collection (e.g. UDFs).
        /// </summary>
        /// <param name="recordId">The child collection to reposition the reader to.</param>
        /// <returns>true if the reposition is successful, false otherwise.</returns>
        public bool MoveChild(string recordId)
        {
            XmlNode node = _readerState.Peek().CurrentNode;
            XmlNode child = node.SelectSingleNode("Records[@name='" + recordId + "']");

            // A state is pushed even when no child collection exists, so callers must call
            // MoveParent after a false MoveChild too, to keep the stack balanced.
            PushReaderState(child);

            return child != null;
        }

        /// <summary>
        /// Repositions the underlying data recordset to the next record.
        /// </summary>
        /// <returns>True if the reposition is successful, false otherwise.</returns>
        public bool MoveNext()
        {
            ReaderPositionState state = _readerState.Peek();

            // With the position starting at -1, the first call selects the first record. For 3
            // records, the calls return true, true, true, false. An empty state has no records.
            if (RecordCount > state.CurrentPosition + 1)
            {
                state.CurrentPosition++;
                state.CurrentNode = state.CurrentNodes[state.CurrentPosition];
                return true;
            }

            return false;
        }

        /// <summary>
        /// Repositions the underlying data recordset to a parent collection (e.g. Header).
        /// </summary>
        /// <returns>True if the reposition is successful, false otherwise.</returns>
        public bool MoveParent()
        {
            if (_readerState.Count > 0)
            {
                _readerState.Pop();
                return true;
            }

            return false;
        }

        /// <summary>
        /// The number of records (i.e. Record nodes) that are contained within the collection.
        /// </summary>
        public int RecordCount
        {
            get
            {
                ReaderPositionState state = _readerState.Peek();
                // An empty state, pushed for a missing collection, reports zero records.
                if (state.CurrentNodes != null)
                    return state.CurrentNodes.Count;
                else
                    return 0;
            }
        }

        /// <summary>
        /// Gets the textual name of this source.
        /// </summary>
        public string Source { get { return string.Empty; } }

        /// <summary>
        /// Disposes of this <see cref="IReader"/> object.
        /// </summary>
        public void Dispose()
        {
        }

        /// <summary>
        /// Adds a <see cref="ReaderPositionState"/> onto the state stack.
        /// </summary>
        /// <param name="node">The node to use to build the <see cref="ReaderPositionState"/> object.</param>
        private void PushReaderState(XmlNode node)
        {
            if (node != null)
            {
                // The collection node must carry a name attribute. Only its direct Record children
                // become the rows.
                ReaderPositionState state = new ReaderPositionState()
                {
                    CurrentId = node.Attributes["name"].Value,
                    CurrentNodes = node.SelectNodes("Record"),
                    CurrentPosition = -1
                };

                _readerState.Push(state);
            }
            else
                _readerState.Push(new ReaderPositionState());
        }

        /// <summary>
        /// Get the associated reader options values.
        /// </summary>
        /// <param name="transformDef">Transform document that the reader belongs.</param>
        private void GetReaderOptions(TransformDefinition transformDef)
        {
            _readerOptionOrderStatus = transformDef.Options.GetProperty(Constants.OPTION_ORDER_STATUS);
            _readerOptionOrderLimit = transformDef.Options.GetProperty(Constants.OPTION_ORDER_LIMIT);
            _readerOptionOrderStartingId = transformDef.Options.GetProperty(Constants.OPTION_ORDER_STARTING_ID);
        }
    }
}
