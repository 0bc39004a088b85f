/*
 * Wraps a LINQ to SQL context over a SQL Server Compact connection. It reads and upserts drivers,
 * transports and document links, and hard- or soft-deletes drivers and transports. Each public
 * query or write runs inside ExecuteDatabaseOperation, which logs any exception and rethrows it;
 * the delete and mark methods catch that rethrow and return false instead. Key lookups go through
 * the two TryGetEntity overloads. Writes are queued on the tables and sent to the file by one
 * SubmitChanges per call. List queries call ToList, so rows are read while the context and its
 * connection are still open.
 */
using System;
using System.Collections.Generic;
using System.Data.Linq;
using System.Data.SqlServerCe;
using System.Linq;

namespace Resto.Front.Api.CarsInfoPlugin.DataStorage
{
internal class DataContext : System.Data.Linq.DataContext
{
    private Table<DriverEntity> Drivers => GetTable<DriverEntity>();
    private Table<TransportEntity> Transports => GetTable<TransportEntity>();

    /// <summary>
    /// Keyed by document Id; each row holds one transport Id and one driver Id.
    /// </summary>
    private Table<DocumentTransportDataEntity> DocumentLinks => GetTable<DocumentTransportDataEntity>();

    public DataContext(SqlCeConnection fileOrServerOrConnection)
        : base(fileOrServerOrConnection) { }

    /// <summary>
    /// Runs a database step and logs any exception through the plugin log before rethrowing it; the
    /// bare throw keeps the original stack trace. A null action does nothing.
    /// </summary>
    private static void ExecuteDatabaseOperation(Action action)
    {
        try
        {
            action?.Invoke();
        }
        catch (Exception exception)
        {
            PluginContext.Log.Error("Database operation failed.", exception);
            throw;
        }
    }

    /// <summary>
    /// Value-returning twin of the helper above: on failure nothing is returned, and the exception
    /// goes on to the caller after logging.
    /// </summary>
    private static T ExecuteDatabaseOperation<T>(Func<T> func)
    {
        try
        {
            return func();
        }
        catch (Exception exception)
        {
            PluginContext.Log.Error("Database operation failed.", exception);
            throw;
        }
    }

    /// <summary>
    /// Returns true only when a row with this key exists, and entity is null otherwise. There is no
    /// logging wrapper here, so a direct caller sees raw exceptions.
    /// </summary>
    public bool TryGetEntity(Guid? id, out TransportEntity entity)
    {
        entity = Transports.FirstOrDefault(t => t.Id == id);
        return entity != null;
    }

    public bool TryGetEntity(Guid? id, out DriverEntity entity)
    {
        entity = Drivers.FirstOrDefault(t => t.Id == id);
        return entity != null;
    }

    /// <summary>
    /// Returns null when no driver has this Id, because only the out value of the lookup is passed
    /// back.
    /// </summary>
    public DriverEntity GetDriver(Guid driverId)
    {
        return ExecuteDatabaseOperation(() =>
        {
            TryGetEntity(driverId, out DriverEntity driver);

            return driver;
        });
    }

    /// <summary>
    /// Active drivers only; rows with IsDeleted set are left out. ToList runs the query now, so the
    /// result stays readable after the context is disposed.
    /// </summary>
    public IEnumerable<DriverEntity> GetDriversList()
    {
        return ExecuteDatabaseOperation(() =>
        {
            return Drivers.Where(x => x.IsDeleted == false).ToList();
        });
    }

    /// <summary>
    /// Returns only the rows that MarkAsDeletedDriver has flagged.
    /// </summary>
    public IEnumerable<DriverEntity> GetDeletedDriversList()
    {
        return ExecuteDatabaseOperation(() =>
        {
            return Drivers.Where(x => x.IsDeleted).ToList();
        });
    }

    /// <summary>
    /// Inserts when no driver with this Id is stored; otherwise it copies the names onto the
    /// tracked row so SubmitChanges writes an update. Example: a driver with Id null gets a new
    /// Guid and is inserted, while one whose Id matches a row changes only FirstName and LastName
    /// and keeps the stored IsDeleted.
    /// </summary>
    public DriverEntity AddOrUpdateDriver(DriverEntity driver)
    {
        return ExecuteDatabaseOperation(() =>
        {
            if (!TryGetEntity(driver.Id, out DriverEntity existing))
            {
                // The primary key column is non-null, so a fresh Guid is assigned before insert,
                // and the caller's object receives it.
                if (driver.Id == null)
                {
                    driver.Id = Guid.NewGuid();
                }
                Drivers.InsertOnSubmit(driver);
            }
            else
            {
                // existing is tracked by this context, so changing its properties is enough for
                // SubmitChanges to issue the update.
                existing.FirstName = driver.FirstName;
                existing.LastName = driver.LastName;
            }

            SubmitChanges();

            return existing;
        });
    }

    /// <summary>
    /// Returns the link row for a document, or null when none is stored.
    /// </summary>
    public DocumentTransportDataEntity GetDocumentLinks(Guid documentId)
    {
        return ExecuteDatabaseOperation(() =>
        {
            return DocumentLinks.FirstOrDefault(d => d.Id == documentId);
        });
    }

    /// <summary>
    /// Upsert keyed by document Id: an existing row gets both linked Ids replaced, otherwise the
    /// passed object is inserted as is.
    /// </summary>
    public void AddOrUpdateDocumentLinks(DocumentTransportDataEntity newDocLinks)
    {
        ExecuteDatabaseOperation(() =>
        {
            // Runs in the same context, so the returned row is tracked and the edits below are
            // submitted.
            var existing = GetDocumentLinks(newDocLinks.Id);

            if (existing != null)
            {
                existing.TransportData = newDocLinks.TransportData;
                existing.DriverData = newDocLinks.DriverData;
            }
            else
            {
                DocumentLinks.InsertOnSubmit(newDocLinks);
            }

            SubmitChanges();
        });
    }

    public TransportEntity GetTransport(Guid transportId)
    {
        return ExecuteDatabaseOperation(() =>
        {
            TryGetEntity(transportId, out TransportEntity transport);

            return transport;
        });
    }

    public IEnumerable<TransportEntity> GetTransportsList()
    {
        return ExecuteDatabaseOperation(() =>
        {
            return Transports.Where(x => x.IsDeleted == false).ToList();
        });
    }

    public IEnumerable<TransportEntity> GetDeletedTransportsList()
    {
        return ExecuteDatabaseOperation(() =>
        {
            return Transports.Where(x => x.IsDeleted).ToList();
        });
    }

    /// <summary>
    /// Same upsert rule as AddOrUpdateDriver, keyed by transport Id; an update copies only Brand
    /// and RegistrationId.
    /// </summary>
    public TransportEntity AddOrUpdateTransport(TransportEntity transport)
    {
        return ExecuteDatabaseOperation(() =>
        {
            if (!TryGetEntity(transport.Id, out TransportEntity existing))
            {
                if (transport.Id == null)
                {
                    transport.Id = Guid.NewGuid();
                }
                Transports.InsertOnSubmit(transport);
            }
            else
            {
                existing.Brand = transport.Brand;
                existing.RegistrationId = transport.RegistrationId;
            }

            SubmitChanges();

            return existing;
        });
    }

    /// <summary>
    /// Hard delete of the row found by Id. Any exception, such as one from a missing row, is logged
    /// by the helper and turned into false here.
    /// </summary>
    public bool DeleteTransport(TransportEntity item)
    {
        try
        {
            return ExecuteDatabaseOperation(() =>
            {
                // The row is read again in this context because DeleteOnSubmit accepts only an
                // object this context tracks, and the passed item may come from another context.
                TryGetEntity(item.Id, out TransportEntity entity);

                Transports.DeleteOnSubmit(entity);

                SubmitChanges();

                return true;
            });
        }
        catch
        {
            return false;
        }
    }

    /// <summary>
    /// Driver version of DeleteTransport, with the same rule of returning false on any exception.
    /// </summary>
    public bool DeleteDriver(DriverEntity item)
    {
        try
        {
            return ExecuteDatabaseOperation(() =>
            {
                TryGetEntity(item.Id, out DriverEntity entity);

                Drivers.DeleteOnSubmit(entity);

                SubmitChanges();

                return true;
            });
        }
        catch
        {
            return false;
        }
    }

    /// <summary>
    /// Soft delete: sets IsDeleted on the stored row so the active list queries skip it while the
    /// row stays in the table. Returns false if anything throws, for instance when no row has the
    /// item's Id and entity is null.
    /// </summary>
    internal bool MarkAsDeletedTransport(TransportEntity item)
    {
        try
        {
            return ExecuteDatabaseOperation(() =>
            {
                TryGetEntity(item.Id, out TransportEntity entity);

                entity.IsDeleted = true;
                SubmitChanges();

                return true;
            });
        }
        catch
        {
            return false;
        }
    }

    /// <summary>
    /// Driver version of MarkAsDeletedTransport.
    /// </summary>
    internal bool MarkAsDeletedDriver(DriverEntity item)
    {
        try
        {
            return ExecuteDatabaseOperation(() =>
            {
                TryGetEntity(item.Id, out DriverEntity entity);

                entity.IsDeleted = true;
                SubmitChanges();

                return true;
            });
        }
        catch
        {
            return false;
        }
    }
}
}
