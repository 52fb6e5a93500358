namespace ObviNo.Connectors45.BigCommerce
{
    using Realisable.Connectors;
    using Realisable.Utils.DTO;
    using System;
    using System.Collections.Generic;
    using Realisable.Data.Transform;
    using System.Reflection;
    using Realisable.Log;

    /// <summary>
    /// Utility class for assisting with update process.
    /// </summary>
    internal class ImportHelper
    {
        /// <summary>
        /// Holds the transaction only while a transaction-based SetField or SetFieldDecimal call
        /// runs. The finally blocks reset it to null, so it never outlives that call.
        /// </summary>
        private string _transformId;
        private Transaction _currentTran;

        /// <summary>
        /// Class constructor that initialises the <see cref="ImportHelper"/> object.
        /// </summary>
        /// <param name="transformId">The identifying name of the transform being used for the process.</param>
        /// <param name="auditController">An transformation audit logger.</param>
        public ImportHelper(string transformId, ITransformAuditController auditController)
        {
            _transformId = transformId;
            AuditController = auditController;
        }

        /// <summary>
        /// The <see cref="ITransformAuditController"/> instance that will be logging any messages.
        /// </summary>
        public ITransformAuditController AuditController { get; private set; }

        /// <summary>
        /// Takes a field and sets it against the application object.
        /// </summary>
        /// <param name="appObject">The application object to assign the value to.</param>
        /// <param name="fieldName">The name of the field to assign.</param>
        /// <param name="transaction">A transaction record containing all necessary data to be set.</param>
        public void SetField(ApplicationObject appObject, string fieldName, Transaction transaction)
        {
            TraceWriter.Write(string.Format("SetField(ApplicationObject, {0}, Transaction)", fieldName));

            // Like the other overloads, a failure is passed on to the caller; this one traces it first.
            try
            {                
                _currentTran = transaction;

                // A field that is absent, unset or holds an ArrayList is skipped, and the property
                // keeps its current value.
                if (CanFieldBeSet(transaction, fieldName))
                    SetField(appObject, fieldName, transaction.GetValue(fieldName));
            }
            catch (Exception ex)
            {
                TraceWriter.Write("SetFieldException! " + ex.Message);
                throw;
            }
            finally
            {
                _currentTran = null;
            }
        }

        /// <summary>
        /// Takes a field and sets it against the application object.
        /// </summary>
        /// <param name="appObject">The application object to assign the value to.</param>
        /// <param name="fieldName">The name of the field to assign.</param>
        /// <param name="transaction">A transaction record containing all necessary data to be set.</param>
        /// <param name="tranFieldName">The name of the field found in the transaction to assign</param>
        public void SetField(ApplicationObject appObject, string fieldName, Transaction transaction, string tranFieldName)
        {
            try
            {
                _currentTran = transaction;

                if (CanFieldBeSet(transaction, tranFieldName))
                    SetField(appObject, fieldName, transaction.GetValue(tranFieldName));
            }
            finally
            {
                _currentTran = null;
            }
        }

        /// <summary>
        /// Takes a field and sets it against the application object.
        /// </summary>
        /// <param name="appObject">The application object to assign the value to.</param>
        /// <param name="fieldName">The name of the field to assign.</param>
        /// <param name="value">The value to assign to the field.</param>
        public void SetField(ApplicationObject appObject, string fieldName, object value)
        {
            TraceWriter.Write(string.Format("SetField(ApplicationObject, {0}, {1})", fieldName, value.ToString()));

            object newValue = null;

            // Matches only public instance properties declared on the concrete type itself, not
            // inherited ones. The name match is case-sensitive.
            PropertyInfo property = appObject.GetType().GetProperty(fieldName, BindingFlags.Public | BindingFlags.DeclaredOnly | BindingFlags.Instance);
            if (property != null)
            {
                Type pType = property.PropertyType;
                
                // An exact type match is kept as is. For the types listed below, the conversion
                // still runs afterwards. Any other property type gets the value only on an exact
                // match, otherwise null.
                if (value.GetType() == pType)
                    newValue = value;

                // DateTime keeps only the date part, parsed with the current culture. Integer
                // conversions from a decimal or double round to even, so 2.5 becomes 2 and 3.5
                // becomes 4, while a string must hold a whole number.
                if (pType == typeof(string))
                    newValue = value.ToString();
                else if (pType == typeof(DateTime))
                    newValue = DateTime.Parse(value.ToString()).Date;
                else if (pType == typeof(decimal))
                    newValue = Convert.ToDecimal(value);
                else if (pType == typeof(int))
                    newValue = Convert.ToInt32(value);
                else if (pType == typeof(long))
                    newValue = Convert.ToInt64(value);
                else if (pType == typeof(short))
                    newValue = Convert.ToInt16(value);
                else if (pType == typeof(bool))
                {
                    bool result = false;
                    // bool.TryParse ignores case and surrounding whitespace, so " TRUE " is
                    // accepted but "1" or "yes" throws.
                    if (!bool.TryParse(value.ToString(), out result))
                        throw new ArgumentOutOfRangeException("Cannot parse [" + value.ToString() + "] to Boolean.  Field: [" + fieldName + "]");
                    else
                        newValue = Convert.ToBoolean(value);
                }

                property.SetValue(appObject, newValue, null);
            }
        }

        /// <summary>
        /// Takes a field from the transaction, performs a value decimal rounding and sets the value against the application object.
        /// </summary>
        /// <param name="appObject">The application object to assign the value to.</param>
        /// <param name="fieldName">The name of the field to assign.</param>
        /// <param name="transaction">A transaction record containing all necessary data to be set.</param>
        /// <param name="decimalPlaces">The number of decimal places to round the field.</param>
        public void SetFieldDecimal(ApplicationObject appObject, string fieldName, Transaction transaction, int decimalPlaces)
        {
            try
            {
                _currentTran = transaction;

                // Uses the same field name for the transaction and the property, and applies the
                // same skip rules as SetField.
                if (CanFieldBeSet(transaction, fieldName))
                {
                    object value = transaction.GetValue(fieldName);
                    SetFieldDecimal(appObject, fieldName, value, decimalPlaces);
                }
            }
            finally
            {
                _currentTran = null;
            }
        }

        /// <summary>
        /// Takes a field, performs a value decimal rounding and sets the value against the application object.
        /// </summary>
        /// <param name="appObject">The application object to assign the value to.</param>
        /// <param name="fieldName">The name of the field to assign.</param>
        /// <param name="value">The value to assign to the field.</param>
        /// <param name="decimalPlaces">The number of decimal places to round the field.</param>
        public void SetFieldDecimal(ApplicationObject appObject, string fieldName, object value, int decimalPlaces)
        {
            // A null value leaves the property unchanged instead of writing zero.
            if (value != null)
            {
                // Math.Round on a decimal rounds half to even, so 2.345 at two places gives 2.34
                // and 2.355 gives 2.36.
                decimal decValue = Math.Round(Convert.ToDecimal(value), decimalPlaces);
                SetField(appObject, fieldName, decValue);
            }
        }

        /// <summary>
        /// Checks to see if the transaction has a valid field that contains data.
        /// </summary>
        /// <param name="transaction">The transaction to check.</param>
        /// <param name="fieldName">The name of the field to check.</param>
        /// <returns>true is valid, false if not.</returns>
        private bool CanFieldBeSet(Transaction transaction, string fieldName)
        {
            // The field must both exist in the transaction's structure and carry a value.
            bool isSet = transaction.HasField(fieldName) && transaction.IsFieldSet(fieldName);

            if (isSet)
            {
                object objValue = transaction.GetValue(fieldName);

                // A value held as an ArrayList counts as not set, so list-valued fields are never
                // assigned through these helpers.
                isSet = !(objValue is System.Collections.ArrayList);
            }

            return isSet;
        }

        /// <summary>
        /// Logs an error.
        /// </summary>
        /// <param name="transaction">The transaction that is in error.</param>
        /// <param name="ex">The <see cref="System.Exception"/> that caused the error.  null is acceptable.</param>
        /// <param name="errorMsg">The textual representation of the error message.</param>
        public void LogError(Transaction transaction, Exception ex, string errorMsg)
        {
            string error = string.Empty;

            // With an exception, the reason reads "message - exception message" and the result
            // code is the exception type name, for example "FormatException". Without one, the
            // result code stays null.
            if (ex != null)
                error = string.Format("{0} - {1}", errorMsg, ex.Message);
            else
                error = errorMsg;

            // Each call reports exactly one error entry against this transform and transaction.
            AuditController.OnError(_transformId, new List<ErrorEntry>() { new ErrorEntry() { ErrorReason = error, ResultCode = ex != null ? ex.GetType().Name : null } }, transaction);
        }

        /// <summary>
        /// Logs an error.
        /// </summary>
        /// <param name="transaction">The transaction that is in error.</param>
        /// <param name="error">The error to log against the current transform at the end of the transform</param>
        public void LogError(Transaction transaction, string error)
        {
            AuditController.OnError(_transformId, new List<ErrorEntry>() { new ErrorEntry() { ErrorReason = error } }, transaction);
        }

        /// <summary>
        /// Logs a warning.
        /// </summary>
        /// <param name="transaction">The transaction that is causing the warning</param>
        /// <param name="warning">The warning to log against the current transform at the end of the transform</param>
        public void LogWarning(Transaction transaction, string warning)
        {
            AuditController.OnWarning(_transformId, new List<ErrorEntry>() { new ErrorEntry() { ErrorReason = warning } }, transaction);
        }
    }
}
