/*
 * Runs the connector's reader, writer, metadata and catalog classes the way the host does, each
 * test against a StoreApiServer on a free loopback port holding a fresh copy of STORE. The
 * constructor starts that server and points the connector at it through BIGCOMMERCEAPIURL, and
 * Dispose closes it. Push and Pull set the transform options and call Initialise before Process or
 * any reading. The class passes itself as the audit controller, so each callback lands in _events
 * for the asserts. Stored reads the server's in-memory store back to check what a push changed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using BigCommerceApi;
using Newtonsoft.Json.Linq;
using ObviNo.Connectors45.BigCommerce;
using ObviNo.Connectors45.BigCommerce.Entities;
using Realisable.Data.Transform;
using Realisable.JobDefinition;
using Realisable.Resources;
using Realisable.Utils.DTO;
using Xunit;

/// <summary>
/// Drives the connector as the host does, against the store API's replacement on a free port of
/// 127.0.0.1, with a fresh store for each test. The test class is also the audit controller.
/// </summary>
public class ConnectorTests : ITransformAuditController, IDisposable
{
    /// <summary>
    /// The store is relaxed JSON that JObject.Parse accepts. Order 101 alone has line items, order
    /// 100 alone a nested object and order 102 alone a status other than 11; product 113 exists
    /// only as the parent of the variants, and variant 202 carries the flags checked after a
    /// variant push.
    /// </summary>
    private const string STORE = @"{
        products: [ { id: 111, sku: 'SHIRT', inventory_level: 5 }, { id: 112, sku: 'MUG', inventory_level: 10 } ],
        variants: [ { id: 201, product_id: 113, inventory_level: 3 }, { id: 202, product_id: 113, inventory_level: 4, is_free_shipping: true, purchasing_disabled: true },
                    { id: 203, product_id: 113, inventory_level: 2 } ],
        orders: [ { id: 100, status_id: 11, billing_address: { city: 'Leeds' } }, { id: 101, status_id: 11 },
                  { id: 102, status_id: 1 }, { id: 103, status_id: 11 } ],
        order_products: [ { id: 1, order_id: 101, sku: 'MUG', quantity: 2 }, { id: 2, order_id: 101, sku: 'SHIRT', quantity: 1 } ] }";

    /// <summary>
    /// Hash and token match those given to the server, so every call passes its store and token
    /// checks.
    /// </summary>
    private readonly SystemConnectorDTO _system = new SystemConnectorDTO() { SystemId = 1, Company = "store1", Password = "token1" };
    /// <summary>
    /// Audit callbacks in the order they came, as "process", "update", or "error: " plus the
    /// reason.
    /// </summary>
    private readonly List<string> _events = new List<string>();
    private readonly StoreApiServer _server;

    static ConnectorTests()
    {
        // The connector reads the trace flag once per process, so it is set before any test runs.
        Environment.SetEnvironmentVariable("BIGCOMMERCEDEBUG", "true");
    }

    public ConnectorTests()
    {
        // Port 0 makes the system pick a free port, which is read and then released for the server
        // to bind.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();

        _server = new StoreApiServer(port, "store1", "token1", JObject.Parse(STORE));
        _server.Start();
        // Set again for each test, since each server has its own port; the connector reads the API
        // address from this setting.
        Environment.SetEnvironmentVariable("BIGCOMMERCEAPIURL", "http://127.0.0.1:" + port);
    }

    public void Dispose()
    {
        _server.Dispose();
    }

    [Fact]
    public void WriterMetadataOffersItsImportsOnceSettingsAreSet()
    {
        var extender = new PushMetaExtender();
        Assert.Throws<InvalidOperationException>(() => extender.PermittedImports);

        extender.ConnectorSettings = _system;
        Assert.Equal(new[] { "SalesInvoice", "CatalogProduct", "CatalogProductVariant" }, extender.PermittedImports.Select(import => import.Id));
        Assert.Equal(16, extender.ConnectorBitmap.Width);

        extender.ImportType = "CatalogProductVariant";
        // ImportType is set before the metadata is read; the import's single record carries the
        // import's own id.
        var record = extender.MetaDataDocument["CatalogProductVariant"].Single();
        Assert.Equal("CatalogProductVariant", record.Id);
        Assert.Equal(new[] { "Id", "Product Id", "Inventory Level" }, record.Fields.Select(field => field.Description));
    }

    [Fact]
    public void ReaderMetadataOffersOrdersAndTheReaderOptions()
    {
        var extender = new PullMetaExtender() { ConnectorSettings = _system };
        Assert.Equal("Order", extender.PermittedImports.Single().Id);
        // The record ids follow the PascalCase names that the client builds from the API's keys,
        // billing_address giving BillingAddress.
        Assert.Equal(new[] { "Order", "BillingAddress", "Products" }, extender.MetaDataDocument["Order"].Select(record => record.Id));
        Assert.Equal(new[] { "OptionOrderStatus", "OptionOrderLimit", "OptionOrderStartingId" }, extender.GetReaderOptions("en").Select(option => option.Id));
    }

    [Fact]
    public void PullReadsTheFilteredOrdersWithTheirProducts()
    {
        // Status 11 keeps orders 100, 101 and 103, min_id 101 drops 100 and limit 1 keeps only
        // 101. Its two line items come back in store order, MUG first, and after MoveParent no
        // order is left.
        using (var reader = Pull("Order", "11", "1", "101"))
        {
            Assert.Equal(1, reader.RecordCount);
            Assert.True(reader.MoveNext());
            string[] orderFields = { "Id", "StatusId" };
            Assert.Equal(new[] { "101", "11" }, reader.GetValues(ref orderFields));

            Assert.True(reader.MoveChild("Products"));
            // RecordCount now counts the current child collection, not the orders.
            Assert.Equal(2, reader.RecordCount);
            Assert.True(reader.MoveNext());
            string[] productFields = { "Sku", "Quantity" };
            Assert.Equal(new[] { "MUG", "2" }, reader.GetValues(ref productFields));
            Assert.True(reader.MoveParent());
            Assert.False(reader.MoveNext());
        }
    }

    [Fact]
    public void ReaderKeepsItsPlaceAcrossChildCollectionsAndReadsNoOrdersAsEmpty()
    {
        // Status 11 alone gives 100, 101 and 103, so order 100 is read first and its billing
        // address is a collection of one record.
        using (var reader = Pull("Order", "11"))
        {
            Assert.True(reader.MoveNext());
            Assert.True(reader.MoveChild("BillingAddress"));
            Assert.Equal(1, reader.RecordCount);
            reader.MoveParent();

            // A collection the order lacks gives false and an empty child level; MoveParent then
            // returns to order 100, so the next MoveNext reads 101.
            Assert.False(reader.MoveChild("Refunds"));
            Assert.Equal(0, reader.RecordCount);
            Assert.False(reader.MoveNext());
            reader.MoveParent();

            Assert.True(reader.MoveNext());
            string[] fields = { "Id" };
            Assert.Equal("101", reader.GetValues(ref fields)[0]);
        }

        // No order has status 99, so the server answers 204 with no body and the reader counts
        // zero orders.
        using (var reader = Pull("Order", "99"))
            Assert.Equal(0, reader.RecordCount);
    }

    [Fact]
    public void SalesInvoicePushChangesTheOrderStatus()
    {
        Push("SalesInvoice", eTransformErrorAction.Skip, Tran("SalesInvoice", "OrderId=100;StatusId=2"));
        Assert.Equal(new[] { "process", "update" }, _events);
        Assert.Equal(2, Stored("orders", 100, "status_id"));
    }

    [Fact]
    public void CatalogProductPushChangesInventoryFoundByIdAndBySku()
    {
        // The first transaction finds product 111 by its id; the second finds 112 through a lookup
        // of the SKU MUG.
        Push("CatalogProduct", eTransformErrorAction.Skip, Tran("CatalogProduct", "Id=111;InventoryLevel=7"), Tran("CatalogProduct", "Sku=MUG;InventoryLevel=25"));
        Assert.Equal(new[] { "process", "update", "process", "update" }, _events);
        Assert.Equal(7, Stored("products", 111, "inventory_level"));
        Assert.Equal(25, Stored("products", 112, "inventory_level"));
    }

    [Fact]
    public void CatalogProductVariantPushChangesTheVariantInventory()
    {
        Push("CatalogProductVariant", eTransformErrorAction.Skip, Tran("CatalogProductVariant", "Id=202;ProductId=113;InventoryLevel=9"));
        Assert.Equal(new[] { "process", "update" }, _events);
        Assert.Equal(9, Stored("variants", 202, "inventory_level"));
        // The flags that the push does not set are left as they were.
        Assert.True((bool)_server.Store["variants"][1]["is_free_shipping"] && (bool)_server.Store["variants"][1]["purchasing_disabled"]);
    }

    [Fact]
    public void CatalogAccessGetsAProductAndPagesThroughVariants()
    {
        var catalog = new CatalogAccess("store1", "token1");
        Assert.Equal("MUG", catalog.Get(112).Data.Sku);

        // Three variants at two per page give (3 + 2 - 1) / 2 = 2 pages: page 1 holds 201 and 202
        // with a next link, page 2 holds 203 and none.
        var first = catalog.GetAllVariants(1, 2).Data;
        Assert.Equal(new int?[] { 201, 202 }, first.Data.Select(variant => variant.Id));
        Assert.NotNull(first.Meta.Pagination.Links.Next);

        var last = catalog.GetAllVariants(2, 2).Data;
        Assert.Equal(203, last.Data.Single().Id);
        Assert.Null(last.Meta.Pagination.Links.Next);
    }

    [Fact]
    public void ATracedCallWritesItsLineToTheTraceFile()
    {
        // Tracing is on through BIGCOMMERCEDEBUG; the file sits in the working directory and is
        // deleted first so that only this run's lines are checked.
        File.Delete("BigCommerceLog.txt");
        Pull("Order").Dispose();
        Assert.Contains("PullDataInterop.OpenDataDocument(Order)", File.ReadAllText("BigCommerceLog.txt"));
    }

    [Theory]
    [InlineData(eTransformErrorAction.Discard, "discarded")]
    [InlineData(eTransformErrorAction.Resave, "re-save")]
    [InlineData(eTransformErrorAction.Skip, "discarded")]
    public void DiscardStopsTheRunWhileResaveAndSkipGoOn(eTransformErrorAction action, string reason)
    {
        // Each row gives an import type, a transaction that fails and one that succeeds.
        var imports = new[]
        {
            new[] { "SalesInvoice", "OrderId=100", "OrderId=100;StatusId=2" },
            new[] { "CatalogProduct", "InventoryLevel=1", "Id=111;InventoryLevel=7" },
            new[] { "CatalogProductVariant", "Id=202", "Id=202;ProductId=113;InventoryLevel=9" }
        };
        foreach (string[] import in imports)
        {
            // The events are cleared for each import, as all three share one event list.
            _events.Clear();
            Action run = () => Push(import[0], action, Tran(import[0], import[1]), Tran(import[0], import[2]));
            // Discard throws at the first failure, so only its process event is recorded; Skip and
            // Resave record the failure and go on to process and update the second transaction.
            if (action == eTransformErrorAction.Discard)
                Assert.Throws<Exception>(run);
            else
                run();

            // _events[1] is the first error, right after the first process event; Skip is reported
            // as discarded, like Discard.
            Assert.Contains(reason, _events[1]);
            Assert.Equal(action == eTransformErrorAction.Discard ? new[] { "process" } : new[] { "process", "process", "update" }, _events.Where(e => !e.StartsWith("error")));
        }
    }

    [Theory]
    [InlineData("SalesInvoice", "StatusId=2", "'OrderId' field not set.")]
    [InlineData("SalesInvoice", "OrderId=100;StatusId=2.5", "Unable to parse 'StatusId' field to integer.")]
    [InlineData("SalesInvoice", "OrderId=999;StatusId=2", "Order not found.")]
    [InlineData("CatalogProduct", "InventoryLevel=7", "'Id' or 'Sku' must be mapped.")]
    [InlineData("CatalogProduct", "Id=999;InventoryLevel=7", "Product not found.")]
    [InlineData("CatalogProduct", "Sku=NONE;InventoryLevel=7", "Unable to lookup product id.")]
    [InlineData("CatalogProductVariant", "Id=202;InventoryLevel=9", "'Id' and 'ProductId' must be mapped.")]
    [InlineData("CatalogProductVariant", "Id=202;ProductId=113", "Value in 'InventoryLevel' () cannot be converted to integer.")]
    [InlineData("CatalogProductVariant", "Id=999;ProductId=113;InventoryLevel=9", "Variant not found.")]
    public void AFailedTransactionIsLoggedAndNotReportedUpdated(string importType, string fields, string message)
    {
        // A single failing transaction gives exactly a process event and one error whose text ends
        // with the message after " - "; the InventoryLevel message shows empty parentheses because
        // that field has no value.
        Push(importType, eTransformErrorAction.Skip, Tran(importType, fields));
        Assert.Equal(2, _events.Count);
        Assert.EndsWith(" - " + message, _events[1]);
    }

    [Fact]
    public void AFirstTransactionOfAnotherRecordAbortsTheRun()
    {
        // The first transaction's id, SalesInvoice, does not match the CatalogProduct import, so
        // the run throws, naming the expected record in brackets, before any audit call.
        var ex = Assert.Throws<Exception>(() => Push("CatalogProduct", eTransformErrorAction.Skip, Tran("SalesInvoice", "OrderId=100;StatusId=2"), Tran("CatalogProduct", "Id=111;InventoryLevel=7")));
        Assert.Contains("[CatalogProduct]", ex.Message);
        Assert.Empty(_events);
    }

    [Fact]
    public void AnImportTypeThatNeitherSideSupportsThrows()
    {
        // Order is offered only by the reader and SalesInvoice only by the writer, so each side
        // rejects the other's type.
        Assert.Throws<ArgumentException>(() => Push("Order", eTransformErrorAction.Skip, Tran("Order", "Id=100")));
        Assert.Throws<NotImplementedException>(() => Pull("SalesInvoice"));
    }

    /// <summary>
    /// The callbacks are implemented explicitly; Push hands the test object itself to the writer as
    /// its controller.
    /// </summary>
    void ITransformAuditController.OnProcess(string transformId, Transaction transaction)
    {
        _events.Add("process");
    }

    void ITransformAuditController.OnUpdate(string transformId, Transaction transaction)
    {
        _events.Add("update");
    }

    void ITransformAuditController.OnError(string transformId, List<ErrorEntry> errors, Transaction transaction)
    {
        _events.AddRange(errors.Select(error => "error: " + error.ErrorReason));
    }

    void ITransformAuditController.OnWarning(string transformId, List<ErrorEntry> warnings, Transaction transaction)
    {
        _events.AddRange(warnings.Select(warning => "warning: " + warning.ErrorReason));
    }

    /// <summary>
    /// A transaction from "Field=value;Field=value"; an empty value is a field that is not set.
    /// </summary>
    private static Transaction Tran(string transactionId, string fields)
    {
        // Splits on ';' and then '=': a part without '=' throws, an empty value becomes null, and
        // a repeated field name makes ToDictionary throw.
        return new Transaction(transactionId, fields.Split(';').Select(field => field.Split('='))
            .ToDictionary(field => field[0], field => field[1] == "" ? null : (object)field[1]));
    }

    private void Push(string importType, eTransformErrorAction errorAction, params Transaction[] transactions)
    {
        var transform = new TransformDefinition() { TransformId = "push" };
        transform.Options[GlobalResources.SYS_CONNECT_TRAN_TYPE_OPT] = importType;
        using (var process = new PushDataInterop())
        {
            process.Initialise(transform, new TransactionIterator(transactions), false, errorAction, eERPUpdateOperation.Update, _system, this);
            process.Process();
        }
    }

    private PullDataInterop Pull(string importType, string status = null, string limit = null, string startingId = null)
    {
        var transform = new TransformDefinition() { TransformId = "pull" };
        transform.Options[GlobalResources.SYS_CONNECT_TRAN_TYPE_OPT] = importType;
        // All three options are set even when null; a null option reads as not set, and its filter
        // is then left out of the orders call.
        transform.Options["OptionOrderStatus"] = status;
        transform.Options["OptionOrderLimit"] = limit;
        transform.Options["OptionOrderStartingId"] = startingId;
        var reader = new PullDataInterop();
        reader.Initialise(transform, false, _system);
        // The reader comes back initialised; the caller reads it and disposes it.
        return reader;
    }

    private int Stored(string collection, int id, string field)
    {
        // Reads a field of the item with that id from the server's store; the int cast throws when
        // the field is missing.
        return (int)_server.Store[collection].First(item => (int)item["id"] == id)[field];
    }
}
