// The host's part: creates the connector's classes as the host platform would and prints what
// comes back. The store API's address comes from the BIGCOMMERCEAPIURL setting.
//   Example.exe STOREHASH TOKEN meta
//   Example.exe STOREHASH TOKEN pull [STATUS] [LIMIT] [STARTINGID]
//   Example.exe STOREHASH TOKEN push IMPORTTYPE FILE.csv [Discard|Resave|Skip]
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using ObviNo.Connectors45.BigCommerce;
using Realisable.Connectors;
using Realisable.Data.Transform;
using Realisable.JobDefinition;
using Realisable.Log;
using Realisable.Resources;
using Realisable.Utils.DTO;

namespace Example
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            // The store hash and token go into Company and Password, which the connector hands on
            // to its API client; args[2], the command word, also becomes the transform id that the
            // audit calls receive.
            var system = new SystemConnectorDTO() { SystemId = 1, Company = args[0], Password = args[1] };
            var transform = new TransformDefinition() { TransformId = args[2] };

            // Any command other than meta or pull is taken as push, which then needs args[3] and
            // args[4]; with no sixth argument the error action is Skip.
            if (args[2] == "meta")
                Meta(system);
            else if (args[2] == "pull")
                Pull(system, transform, args.Skip(3).ToArray());
            else
                Push(system, transform, args[3], args[4], args.Length > 5 ? args[5] : "Skip");
        }

        private static void Meta(SystemConnectorDTO system)
        {
            // The reader's extender is kept in a variable because its reader options are listed
            // after the loop; the writer's extender is listed first.
            var reader = new PullMetaExtender();
            foreach (ICustomMetaExtender extender in new ICustomMetaExtender[] { new PushMetaExtender(), reader })
            {
                // Settings go in before PermittedImports is read, since the writer's extender
                // throws InvalidOperationException until they are set.
                extender.ConnectorSettings = system;
                using (Bitmap bitmap = extender.ConnectorBitmap)
                    Console.WriteLine("{0} (bitmap {1}x{2})", extender.PrettifiedConnectorName("en"), bitmap.Width, bitmap.Height);

                foreach (SystemImport import in extender.PermittedImports)
                {
                    extender.ImportType = import.Id;
                    Console.WriteLine("  Import {0}", import.Id);
                    foreach (RecordAttributes record in import.Records)
                        Console.WriteLine("    Record {0}: {1}", record.Id, string.Join(", ", record.Fields.Select(field => field.Id + " (" + field.Description + ")")));
                }
            }

            foreach (ReaderOption option in reader.GetReaderOptions("en"))
                Console.WriteLine("  Reader option {0} ({1})", option.Id, option.Description);
        }

        private static void Pull(SystemConnectorDTO system, TransformDefinition transform, string[] optionValues)
        {
            var meta = new PullMetaExtender();
            // The pull arguments are positional: the i-th value goes to the i-th reader option, so
            // "pull 11 5" sets the status to 11 and the limit to 5 and leaves the starting id out;
            // more values than options throw.
            IList<ReaderOption> options = meta.GetReaderOptions("en");
            // Order is the only import the reader offers; any other type makes its Initialise
            // throw NotImplementedException.
            transform.Options[GlobalResources.SYS_CONNECT_TRAN_TYPE_OPT] = "Order";
            for (int index = 0; index < optionValues.Length; index++)
                transform.Options[options[index].Id] = optionValues[index];

            string[] orderFields = FieldIds(meta, "Order");
            string[] productFields = FieldIds(meta, "Products");
            using (IReader reader = new PullDataInterop())
            {
                reader.Initialise(transform, false, system);
                Console.WriteLine("{0} orders", reader.RecordCount);
                while (reader.MoveNext())
                {
                    // GetValues gives the values in the order of the field ids passed, which Print
                    // pairs up by index.
                    Print("Order", orderFields, reader.GetValues(ref orderFields));
                    if (reader.MoveChild("Products"))
                        while (reader.MoveNext())
                            Print("  Product", productFields, reader.GetValues(ref productFields));
                    // MoveParent runs even when MoveChild found no Products, because a failed
                    // MoveChild still leaves the reader on an empty child level; going back lets
                    // the next MoveNext reach the next order.
                    reader.MoveParent();
                }
            }
        }

        private static string[] FieldIds(PullMetaExtender meta, string recordId)
        {
            return meta.MetaDataDocument["Order"].First(record => record.Id == recordId).Fields.Select(field => field.Id).ToArray();
        }

        private static void Print(string name, string[] fieldIds, string[] values)
        {
            Console.WriteLine("{0}: {1}", name, string.Join(", ", fieldIds.Select((id, index) => id + "=" + values[index])));
        }

        /// <summary>
        /// The CSV's first line names the fields; each later line is a transaction, an empty cell a
        /// field that is not set.
        /// </summary>
        private static void Push(SystemConnectorDTO system, TransformDefinition transform, string importType, string file, string errorAction)
        {
            string[] lines = File.ReadAllLines(file);
            // Cells are split on every comma with no quoting, so a value cannot hold a comma; a
            // line with more cells than the header throws, and a repeated header name makes
            // ToDictionary throw.
            string[] names = lines[0].Split(',');
            // Each transaction's id is the import type, because the writer aborts the run when the
            // first transaction belongs to another record.
            var transactions = lines.Skip(1).Select(line => new Transaction(importType, line.Split(',')
                .Select((value, index) => new KeyValuePair<string, object>(names[index], value == "" ? null : value))
                .ToDictionary(field => field.Key, field => field.Value))).ToList();
            transform.Options[GlobalResources.SYS_CONNECT_TRAN_TYPE_OPT] = importType;

            using (var process = new PushDataInterop())
            {
                // The error action is parsed by enum name, case-sensitively, so a misspelt one
                // throws before Initialise is called.
                process.Initialise(transform, new TransactionIterator(transactions), false, Converter.ConvertTo<eTransformErrorAction>(errorAction), eERPUpdateOperation.Update, system, new ConsoleAuditController());
                try
                {
                    // Process throws when the run is aborted, as with Discard after a failed
                    // transaction; the message is printed and the exit code set to 1 instead of
                    // ending with the exception.
                    process.Process();
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Run ended: {0}: {1}", ex.GetType().Name, ex.Message);
                    Environment.ExitCode = 1;
                }
            }
        }

        /// <summary>
        /// OnProcess comes before each transaction and OnUpdate only after one that succeeded, with
        /// failures reported through OnError.
        /// </summary>
        private class ConsoleAuditController : ITransformAuditController
        {
            public void OnProcess(string transformId, Transaction transaction)
            {
                // TransactionId is the import type here, so every processed line prints the same
                // id.
                Console.WriteLine("Processed {0}", transaction.TransactionId);
            }

            public void OnUpdate(string transformId, Transaction transaction)
            {
                Console.WriteLine("Updated {0}", transaction.TransactionId);
            }

            public void OnError(string transformId, List<ErrorEntry> errors, Transaction transaction)
            {
                errors.ForEach(error => Console.WriteLine("Error: {0}", error.ErrorReason));
            }

            public void OnWarning(string transformId, List<ErrorEntry> warnings, Transaction transaction)
            {
                warnings.ForEach(warning => Console.WriteLine("Warning: {0}", warning.ErrorReason));
            }
        }
    }
}
