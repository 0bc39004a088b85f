/*
 * Owns the plugin's SQL Server Compact database file and gives the plugin one lazily created
 * instance for all reads and writes. The private constructor builds the file path and connection
 * string, creates the folders, and creates the database when the file is missing, so the first
 * read of Instance may touch the disk. Each operation opens a new DataContext on that connection
 * string and disposes it at the end of the call, so returned entities are no longer tracked by any
 * context. The generic entry points pick a typed private overload by the entity's runtime type.
 */
using System;
using System.Data.SqlServerCe;
using System.IO;

namespace Resto.Front.Api.CarsInfoPlugin.DataStorage
{
internal class Storage
{
    private static readonly ILog Log = PluginContext.Log;

    private static Storage _instance;
    /// <summary>
    /// {0} is replaced with the full database file path in PrepareEnvironment.
    /// </summary>
    private const string ConnectionStringFormat = @"Persist Security Info = False; Data Source = {0}; File Mode = 'Read Write'; Max Database Size = 2048; 
                SSCE:Default Lock Timeout=300000; Flush interval = 1";
    private string connectionString;
    private const string DbExtension = ".sdf";

    private string storageFolderPath;

    /// <summary>
    /// Created on the first read; later reads return the same object.
    /// </summary>
    public static Storage Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new Storage();
            }

            return _instance;
        }
    }

    private Storage()
    {
        PrepareEnvironment();
    }

    private static string DbName => "CarsStorage";

    private string DbFileName => DbName + DbExtension;

    private string DatabaseFileFullPath { get; set; }

    /// <summary>
    /// The base folder comes from the host integration, and the database lives in a subfolder named
    /// after this assembly.
    /// </summary>
    private static string RootFolderName => PluginContext.Integration.GetDataStorageDirectoryPath();

    private string SubFolderName => GetType().Assembly.GetName().Name;

    /// <summary>
    /// Computed once and cached; a null or empty cache is rebuilt on the next read.
    /// </summary>
    private string StorageFolderPath
    {
        get
        {
            if (string.IsNullOrEmpty(storageFolderPath))
            {
                storageFolderPath = Path.Combine(RootFolderName, SubFolderName);
            }

            return storageFolderPath;
        }
    }

    /// <summary>
    /// Dispatches to the typed overloads below. The more specific overload wins, so this method
    /// does not call itself. Any other PluginEntity type, or null, throws NotSupportedException.
    /// </summary>
    internal void InsertOrUpdate(PluginEntity entity)
    {
        switch (entity)
        {
            case DriverEntity driver:
                InsertOrUpdate(driver);
                break;
            case TransportEntity transport:
                InsertOrUpdate(transport);
                break;
            default:
                throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Returns null for an unknown Id. The entity is already loaded when the using block disposes
    /// the context.
    /// </summary>
    internal TransportEntity GetTransport(Guid transportId)
    {
        using (var dataContext = GetDataContext())
        {
            return dataContext.GetTransport(transportId);
        }
    }

    /// <summary>
    /// The context returns a List, so the result stays readable after disposal.
    /// </summary>
    internal System.Collections.Generic.IEnumerable<TransportEntity> GetTransportsList()
    {
        using (var dataContext = GetDataContext())
        {
            return dataContext.GetTransportsList();
        }
    }

    internal DriverEntity GetDriver(Guid driverId)
    {
        using (var dataContext = GetDataContext())
        {
            return dataContext.GetDriver(driverId);
        }
    }

    internal System.Collections.Generic.IEnumerable<DriverEntity> GetDriversList()
    {
        using (var dataContext = GetDataContext())
        {
            return dataContext.GetDriversList();
        }
    }

    internal DocumentTransportDataEntity GetDocumentLinks(Guid documentId)
    {
        using (var dataContext = GetDataContext())
        {
            return dataContext.GetDocumentLinks(documentId);
        }
    }

    /// <summary>
    /// Hard delete. Delete(transport) binds to the non-generic overload, which overload resolution
    /// prefers over Delete&lt;T&gt; with the same parameter type, so there is no recursion. The
    /// context's bool result is dropped here.
    /// </summary>
    internal void Delete<T>(T entity) where T : PluginEntity
    {
        switch (entity)
        {
            case TransportEntity transport:
                Delete(transport);
                break;
            case DriverEntity driver:
                Delete(driver);
                break;
            default:
                throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Soft delete, dispatched the same way as Delete; the row stays and only IsDeleted is set.
    /// </summary>
    internal void MarkAsDeleted<T>(T entity) where T : PluginEntity
    {
        switch (entity)
        {
            case TransportEntity transport:
                MarkAsDeleted(transport);
                break;
            case DriverEntity driver:
                MarkAsDeleted(driver);
                break;
            default:
                throw new NotSupportedException();
        }
    }

    private void InsertOrUpdate(DriverEntity driver)
    {
        using (var dataContext = GetDataContext())
        {
            dataContext.AddOrUpdateDriver(driver);
        }
    }

    private void InsertOrUpdate(TransportEntity transport)
    {
        using (var dataContext = GetDataContext())
        {
            dataContext.AddOrUpdateTransport(transport);
        }
    }

    /// <summary>
    /// A separate overload because link rows are not PluginEntity and so can't go through the
    /// dispatching method.
    /// </summary>
    internal void InsertOrUpdate(DocumentTransportDataEntity documentLinks)
    {
        using (var dataContext = GetDataContext())
        {
            dataContext.AddOrUpdateDocumentLinks(documentLinks);
        }
    }

    private void Delete(DriverEntity driver)
    {
        using (var dataContext = GetDataContext())
        {
            dataContext.DeleteDriver(driver);
        }
    }

    private void Delete(TransportEntity transport)
    {
        using (var dataContext = GetDataContext())
        {
            dataContext.DeleteTransport(transport);
        }
    }

    private void MarkAsDeleted(DriverEntity driver)
    {
        using (var dataContext = GetDataContext())
        {
            dataContext.MarkAsDeletedDriver(driver);
        }
    }

    private void MarkAsDeleted(TransportEntity transport)
    {
        using (var dataContext = GetDataContext())
        {
            dataContext.MarkAsDeletedTransport(transport);
        }
    }

    /// <summary>
    /// CreateDirectory leaves an existing folder unchanged, so repeated runs create only what is
    /// missing. The database is created only when its file is absent; an existing file keeps its
    /// data.
    /// </summary>
    private void CheckStorageFolder()
    {
        Directory.CreateDirectory(RootFolderName);
        Directory.CreateDirectory(StorageFolderPath);

        if (File.Exists(DatabaseFileFullPath)) return;
        RecreateDatabase();
    }

    /// <summary>
    /// Order matters: the path is set before the connection string is formatted, and both are set
    /// before CheckStorageFolder, which tests the path and may call RecreateDatabase with that
    /// connection string.
    /// </summary>
    private void PrepareEnvironment()
    {
        DatabaseFileFullPath = Path.Combine(StorageFolderPath, DbFileName);
        Log.InfoFormat("Path to db: {0}", DatabaseFileFullPath);
        connectionString = string.Format(ConnectionStringFormat, DatabaseFileFullPath);
        Log.InfoFormat("Connection string: {0}", connectionString);
        Log.Info("Check and open db..");
        CheckStorageFolder();
        Log.Info("Db opened");
    }

    /// <summary>
    /// Closes the connection first, then drops any existing database and creates an empty one from
    /// the context's mapping.
    /// </summary>
    private void RecreateDatabase()
    {
        Log.Info("Started restoring DB");
        using (var dataContext = GetDataContext(new SqlCeConnection(connectionString)))
        {
            Log.Info("Creating clean DB");
            dataContext.Connection.Close();
            dataContext.DeleteDatabase();
            dataContext.CreateDatabase();
        }
    }

    private DataContext GetDataContext()
    {
        return new DataContext(new SqlCeConnection(connectionString));
    }

    /// <summary>
    /// Rejects a null connection with ArgumentNullException before building the context.
    /// </summary>
    private DataContext GetDataContext(SqlCeConnection connection)
    {
        if (connection == null)
        {
            throw new ArgumentNullException(nameof(connection));
        }

        return new DataContext(connection);
    }
}
}
