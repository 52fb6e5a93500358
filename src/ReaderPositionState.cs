using System.Xml;

namespace ObviNo.Connectors45.BigCommerce
{
    /// <summary>
    /// Helper type to store the current situation of the reader.
    /// </summary>
    internal class ReaderPositionState
    {
        /// <summary>
        /// Gets or sets the current nodes of the Xml document.
        /// </summary>
        public XmlNodeList CurrentNodes { get; set; }
        
        /// <summary>
        /// Gets or sets the current node of the Xml document.
        /// </summary>
        public XmlNode CurrentNode { get; set; }
        
        /// <summary>
        /// Gets or sets the currently selected Id that matches the current node.
        /// </summary>
        public string CurrentId { get; set; }
        
        /// <summary>
        /// Gets or sets the currently selected position within the dataset.
        /// </summary>
        public int CurrentPosition { get; set; }
    }
}
