/*
 * Checks Storage, the plug-in's single store, against a database file under the test data folder;
 * AddTransport and AddDriver also serve CarsInfoPluginTests for making rows. The file lasts for
 * the whole run, so rows from earlier tests remain, and each test makes its own rows and finds
 * them by Id instead of counting lists. Deleting only sets a mark: marked rows leave the lists but
 * stay readable by Id, and an edit copies the fields while keeping the mark. Document links are
 * keyed by document Id and overwritten in place, and an entity type Storage does not handle is
 * refused with NotSupportedException.
 */
using System;
using System.IO;
using Resto.Front.Api.CarsInfoPlugin.DataStorage;
using Xunit;

namespace Resto.Front.Api.CarsInfoPlugin.Tests
{
    public class StorageTests
    {
        private readonly string dataFolder = TestDataFolder.Path;

        /// <summary>
        /// The entity starts with no Id; the tests expect InsertOrUpdate to fill it in on insert,
        /// since callers find the row again and build document links through transport.Id.
        /// </summary>
        internal static TransportEntity AddTransport(string brand, string registrationId)
        {
            var transport = new TransportEntity { Brand = brand, RegistrationId = registrationId };
            Storage.Instance.InsertOrUpdate(transport);
            return transport;
        }

        internal static DriverEntity AddDriver(string firstName, string lastName)
        {
            var driver = new DriverEntity { FirstName = firstName, LastName = lastName };
            Storage.Instance.InsertOrUpdate(driver);
            return driver;
        }

        [Fact]
        public void FirstUseCreatesTheDatabaseInThePluginsOwnFolder()
        {
            Assert.NotNull(Storage.Instance);

            // The file sits in a folder named after the plug-in inside the host's data folder,
            // which TestDataFolder pointed at a fresh temp folder before Storage was first used.
            Assert.True(File.Exists(Path.Combine(dataFolder, "Resto.Front.Api.CarsInfoPlugin", "CarsStorage.sdf")));
        }

        [Fact]
        public void AddedVehicleAndDriverGetNewIdsAndComeBackInTheLists()
        {
            var transport = AddTransport("Volvo", "A123BC");
            var driver = AddDriver("Ann", "Lee");

            // Matched by Id, as other tests may already have stored vehicles with the same brand
            // and number in this database file.
            var storedTransport = Assert.Single(Storage.Instance.GetTransportsList(), t => t.Id == transport.Id);
            var storedDriver = Assert.Single(Storage.Instance.GetDriversList(), d => d.Id == driver.Id);
            Assert.NotNull(transport.Id);
            Assert.NotNull(driver.Id);
            Assert.Equal(("Volvo", "A123BC", false), (storedTransport.Brand, storedTransport.RegistrationId, storedTransport.IsDeleted));
            Assert.Equal(("Ann", "Lee", false), (storedDriver.FirstName, storedDriver.LastName, storedDriver.IsDeleted));
        }

        [Fact]
        public void EditCopiesBothFieldsAndKeepsTheDeletionMark()
        {
            var transport = AddTransport("Volvo", "A123BC");
            var driver = AddDriver("Ann", "Lee");
            Storage.Instance.MarkAsDeleted(transport);
            Storage.Instance.MarkAsDeleted(driver);

            // A new object carrying an existing Id updates that row instead of inserting one; it
            // leaves IsDeleted unset, yet true is expected below, so the stored mark is kept
            // rather than copied from the new object.
            Storage.Instance.InsertOrUpdate(new TransportEntity { Id = transport.Id, Brand = "Scania", RegistrationId = "X999YZ" });
            Storage.Instance.InsertOrUpdate(new DriverEntity { Id = driver.Id, FirstName = "Bob", LastName = "Ray" });

            var storedTransport = Storage.Instance.GetTransport(transport.Id.Value);
            var storedDriver = Storage.Instance.GetDriver(driver.Id.Value);
            Assert.Equal(("Scania", "X999YZ", true), (storedTransport.Brand, storedTransport.RegistrationId, storedTransport.IsDeleted));
            Assert.Equal(("Bob", "Ray", true), (storedDriver.FirstName, storedDriver.LastName, storedDriver.IsDeleted));
        }

        [Fact]
        public void MarkAsDeletedDropsItemsFromTheListsButKeepsTheirRows()
        {
            var transport = AddTransport("MAN", "B456DE");
            var driver = AddDriver("Cid", "Moe");

            Storage.Instance.MarkAsDeleted(transport);
            Storage.Instance.MarkAsDeleted(driver);

            Assert.DoesNotContain(transport, Storage.Instance.GetTransportsList());
            Assert.DoesNotContain(driver, Storage.Instance.GetDriversList());
            // Fetched by Id, the rows still exist and carry the mark, though the lists above leave
            // them out.
            Assert.True(Storage.Instance.GetTransport(transport.Id.Value).IsDeleted);
            Assert.True(Storage.Instance.GetDriver(driver.Id.Value).IsDeleted);
        }

        [Fact]
        public void DocumentLinkIsStoredThenUpdatedInPlace()
        {
            var documentId = Guid.NewGuid();
            var first = (transport: Guid.NewGuid(), driver: Guid.NewGuid());
            var second = (transport: Guid.NewGuid(), driver: Guid.NewGuid());

            // These Guids name no stored vehicle or driver; the link is still expected to be
            // stored as given.
            Storage.Instance.InsertOrUpdate(new DocumentTransportDataEntity { Id = documentId, TransportData = first.transport, DriverData = first.driver });
            var stored = Storage.Instance.GetDocumentLinks(documentId);
            // A second insert with the same document Id replaces both halves of the link rather
            // than adding a second row, as the read back below shows.
            Storage.Instance.InsertOrUpdate(new DocumentTransportDataEntity { Id = documentId, TransportData = second.transport, DriverData = second.driver });
            var updated = Storage.Instance.GetDocumentLinks(documentId);

            Assert.Equal(first, (stored.TransportData, stored.DriverData));
            Assert.Equal(second, (updated.TransportData, updated.DriverData));
        }

        [Fact]
        public void AnEntityTypeThatStorageDoesNotKnowIsRefused()
        {
            // Both methods refuse a plain PluginEntity, which is neither a vehicle, a driver nor a
            // document link, by throwing NotSupportedException.
            Assert.Throws<NotSupportedException>(() => Storage.Instance.InsertOrUpdate(new PluginEntity()));
            Assert.Throws<NotSupportedException>(() => Storage.Instance.MarkAsDeleted(new PluginEntity()));
        }
    }
}
