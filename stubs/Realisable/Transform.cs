// Stand-in for the host platform's SDK: the transform definition, the transactions that the host
// hands to a writer, and the audit controller that a writer reports to. Only what the connector calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using Realisable.JobDefinition;
using Realisable.Log;
using Realisable.Utils.DTO;

namespace Realisable.Resources
{
    public static class GlobalResources
    {
        /// <summary>
        /// The transform option that holds the import type.
        /// </summary>
        public const string SYS_CONNECT_TRAN_TYPE_OPT = "SYS_CONNECT_TRAN_TYPE_OPT";
    }
}

namespace Realisable.JobDefinition
{
    public class TransformDefinition
    {
        public string TransformId { get; set; }

        public TransformOptions Options { get; } = new TransformOptions();
    }

    /// <summary>
    /// The transform's options by name; an option that is not there reads as null.
    /// </summary>
    public class TransformOptions : Dictionary<string, string>
    {
        public string GetProperty(string name)
        {
            string value;
            return TryGetValue(name, out value) ? value : null;
        }

        public T GetProperty<T>(string name)
        {
            return Converter.ConvertTo<T>(GetProperty(name));
        }
    }
}

namespace Realisable.Data.Transform
{
    public enum eTransformErrorAction { Discard, Resave, Skip }

    public enum eERPUpdateOperation { Update }

    /// <summary>
    /// One record handed to a writer: its record id and its fields; a field whose value is null is
    /// there but not set.
    /// </summary>
    public class Transaction
    {
        private readonly IDictionary<string, object> _values;

        public Transaction(string transactionId, IDictionary<string, object> values)
        {
            TransactionId = transactionId;
            _values = values;
        }

        public string TransactionId { get; private set; }

        public bool HasField(string name)
        {
            return _values.ContainsKey(name);
        }

        public bool IsFieldSet(string name)
        {
            return GetValue(name) != null;
        }

        public object GetValue(string name)
        {
            object value;
            return _values.TryGetValue(name, out value) ? value : null;
        }

        public T GetValue<T>(string name)
        {
            object value = GetValue(name);
            return value == null ? default(T) : (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
        }
    }

    public class TransactionIterator
    {
        private readonly IList<Transaction> _transactions;
        private int _position = -1;

        public TransactionIterator(IList<Transaction> transactions)
        {
            _transactions = transactions;
        }

        /// <summary>
        /// True when no transaction is left to read.
        /// </summary>
        public bool EOF
        {
            get { return _position + 1 >= _transactions.Count; }
        }

        public bool Read()
        {
            if (EOF)
                return false;
            _position++;
            return true;
        }

        public Transaction Item()
        {
            return _transactions[_position];
        }
    }

    public class ErrorEntry
    {
        public string ErrorReason { get; set; }

        public string ResultCode { get; set; }
    }

    public interface ITransformAuditController
    {
        void OnProcess(string transformId, Transaction transaction);

        void OnUpdate(string transformId, Transaction transaction);

        void OnError(string transformId, List<ErrorEntry> errors, Transaction transaction);

        void OnWarning(string transformId, List<ErrorEntry> warnings, Transaction transaction);
    }

    public interface ITransformProcess
    {
        void Initialise(TransformDefinition transformDef, TransactionIterator iterator, bool testMode, eTransformErrorAction errAction, eERPUpdateOperation updateOperation, SystemConnectorDTO system, ITransformAuditController auditController);

        void Process();
    }
}
