// Stand-in for the host platform's SDK: the contracts of a reader and of a connector's metadata,
// and the metadata document read from the connector's XML. Only what the connector and its host call.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Xml;
using Realisable.JobDefinition;
using Realisable.Utils.DTO;

namespace Realisable.Connectors
{
    public interface IReader : IDisposable
    {
        void Initialise(TransformDefinition transformDef, bool testMode, SystemConnectorDTO system);

        string[] GetValues(ref string[] fieldIds);

        bool MoveChild(string recordId);

        bool MoveNext();

        bool MoveParent();

        int RecordCount { get; }
    }

    public interface ICustomMetaExtender
    {
        Bitmap ConnectorBitmap { get; }

        SystemConnectorDTO ConnectorSettings { get; set; }

        string ImportType { get; set; }

        List<SystemImport> PermittedImports { get; }

        string PrettifiedConnectorName(string language);
    }

    public interface ICustomReader
    {
        IList<ReaderOption> GetReaderOptions(string language);
    }

    public class ReaderOption
    {
        public ReaderOption(string id, string description)
        {
            Id = id;
            Description = description;
        }

        public string Id { get; private set; }

        public string Description { get; private set; }
    }

    /// <summary>
    /// The imports a connector offers, read from XML of this form:
    /// &lt;MetaDataDocument&gt;&lt;Import id=".."&gt;&lt;Record id=".."&gt;&lt;Field id=".." description=".."/&gt;
    /// </summary>
    public class MetaDataDocument : List<SystemImport>
    {
        public MetaDataDocument(Stream stream)
        {
            XmlDocument document = new XmlDocument();
            document.Load(stream);

            foreach (XmlElement import in document.SelectNodes("/MetaDataDocument/Import"))
            {
                SystemImport systemImport = new SystemImport() { Id = import.GetAttribute("id") };
                foreach (XmlElement record in import.SelectNodes("Record"))
                {
                    RecordAttributes recordAttributes = new RecordAttributes() { Id = record.GetAttribute("id") };
                    foreach (XmlElement field in record.SelectNodes("Field"))
                        recordAttributes.Fields.Add(new FieldAttributes() { Id = field.GetAttribute("id"), Description = field.GetAttribute("description") });
                    systemImport.Records.Add(recordAttributes);
                }
                Add(systemImport);
            }
        }

        /// <summary>
        /// The records of the import with this id.
        /// </summary>
        public List<RecordAttributes> this[string importId]
        {
            get { return this.First(import => import.Id == importId).Records; }
        }
    }

    public class SystemImport
    {
        public string Id { get; set; }

        public List<RecordAttributes> Records { get; } = new List<RecordAttributes>();
    }

    public class RecordAttributes
    {
        public string Id { get; set; }

        public List<FieldAttributes> Fields { get; } = new List<FieldAttributes>();
    }

    public class FieldAttributes
    {
        public string Id { get; set; }

        public string Description { get; set; }
    }
}
