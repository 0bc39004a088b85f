using System.Linq;
using Resto.Front.Api.CarsInfoPlugin.DataStorage;
using Resto.Front.Api.CarsInfoPlugin.Properties;
using Resto.Front.Api.Data.Documents;
using Resto.Front.Api.TalnotixFiscalDriverPlugin.Helpers;
using Xunit;

namespace Resto.Front.Api.CarsInfoPlugin.Tests
{
    public class CarsInfoPluginTests
    {
        private readonly string dataFolder = TestDataFolder.Path;

        /// <summary>
        /// Stores the pair and keeps it as the window's OK does.
        /// </summary>
        private static (TransportEntity transport, DriverEntity driver) Choose(string brand, string registrationId, string firstName, string lastName)
        {
            var transport = StorageTests.AddTransport(brand, registrationId);
            var driver = StorageTests.AddDriver(firstName, lastName);
            PluginStartWindowHelpers.SelectedTransport = transport;
            PluginStartWindowHelpers.SelectedDriver = driver;
            return (transport, driver);
        }

        private static string[] PrintInvoiceHeader(IDocument document)
        {
            var extensions = Assert.Single(PluginContext.Notifications.DocumentInvoicePrinting.Print(document));
            // Only the "left" elements directly under AfterHeader are read, in order, one string
            // per header line; any other content of the header goes unchecked.
            return extensions.AfterHeader.Elements("left").Select(line => line.Value).ToArray();
        }

        [Fact]
        public void LoadRegistersTheButtonAndTheInvoiceSubscriberAndDisposeReleasesThem()
        {
            var plugin = new CarsInfoPlugin();

            var button = Assert.Single(PluginContext.Operations.DocumentsScreenButtons.Items);
            Assert.Equal("Cars and drivers", button.Caption);
            Assert.Equal(Resources.IconData, button.IconData);
            Assert.Single(PluginContext.Notifications.DocumentInvoicePrinting.Subscribers.Items);

            plugin.Dispose();

            Assert.Empty(PluginContext.Operations.DocumentsScreenButtons.Items);
            Assert.Empty(PluginContext.Notifications.DocumentInvoicePrinting.Subscribers.Items);
        }

        [Fact]
        public void InvoiceHeaderShowsTheChosenPairAndLinksItToTheDocumentForLaterPrints()
        {
            using (new CarsInfoPlugin())
            {
                var chosen = Choose("Volvo", "A123BC", "Ann", "Lee");
                var document = new Document();
                var expected = new[] { "Brand: Volvo", "Registration Id: A123BC", "Driver: Ann Lee" };

                Assert.Equal(expected, PrintInvoiceHeader(document));
                Assert.Null(PluginStartWindowHelpers.SelectedTransport);
                Assert.Null(PluginStartWindowHelpers.SelectedDriver);
                var link = Storage.Instance.GetDocumentLinks(document.Id);
                // The link must hold the Ids the two entities got when Choose stored them, so the
                // document is tied to the stored rows rather than to the names.
                Assert.Equal((chosen.transport.Id.Value, chosen.driver.Id.Value), (link.TransportData, link.DriverData));

                // A new pair is chosen and the same document printed again; the expected header is
                // still the first pair's, so a document keeps its own pair once printed.
                Choose("MAN", "B456DE", "Bob", "Ray");
                Assert.Equal(expected, PrintInvoiceHeader(document));
            }
        }

        [Fact]
        public void InvoiceWithOnlyAVehicleChosenLeavesTheDriverEmptyAndLinksNothing()
        {
            using (new CarsInfoPlugin())
            {
                Choose("Scania", "X999YZ", "Cid", "Moe");
                // Only the driver is cleared, leaving a vehicle chosen; the expected "Driver: "
                // line keeps its label with an empty name.
                PluginStartWindowHelpers.SelectedDriver = null;
                var document = new Document();

                Assert.Equal(new[] { "Brand: Scania", "Registration Id: X999YZ", "Driver: " }, PrintInvoiceHeader(document));
                // With one half of the pair missing no link is stored, yet the vehicle selection
                // is still cleared by the print.
                Assert.Null(Storage.Instance.GetDocumentLinks(document.Id));
                Assert.Null(PluginStartWindowHelpers.SelectedTransport);
            }
        }
    }
}
