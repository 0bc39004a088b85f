// Stand-in for SQL Server Compact (System.Data.SqlServerCe), which is Windows-only and not served.
// Its classes wrap Mono.Data.Sqlite's, so every call reaches an SQLite file at the connection
// string's Data Source. LINQ to SQL works in its SQL CE mode on these class names; of the SQL it
// sends, only SQL CE's "SELECT TOP (n) ..." needs rewriting, as SQLite's "SELECT ... LIMIT n".
using System.Collections;
using System.Data.Common;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    public class SqlCeConnection : DbConnection
    {
        internal SqliteConnection Inner { get; }

        public SqlCeConnection(string connectionString) => Inner = new SqliteConnection(connectionString);

        public override string ConnectionString { get => Inner.ConnectionString; set => Inner.ConnectionString = value; }
        public override string Database => Inner.Database;
        public override string DataSource => Inner.DataSource;
        public override string ServerVersion => Inner.ServerVersion;
        public override ConnectionState State => Inner.State;

        public override void ChangeDatabase(string databaseName) => Inner.ChangeDatabase(databaseName);
        /// <summary>
        /// Opening a missing file creates it here, as SQLite does, while SQL Server Compact's Open
        /// throws when the database file is not found; so in this stub a database need not be
        /// created before it is opened.
        /// </summary>
        public override void Open() => Inner.Open();
        public override void Close() => Inner.Close();

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
            => new SqlCeTransaction(this, Inner.BeginTransaction(isolationLevel));

        protected override DbCommand CreateDbCommand() => new SqlCeCommand { Connection = this };

        protected override void Dispose(bool disposing)
        {
            if (disposing) Inner.Dispose();
            base.Dispose(disposing);
        }
    }

    public class SqlCeEngine : IDisposable
    {
        private readonly string connectionString;

        public SqlCeEngine(string connectionString) => this.connectionString = connectionString;

        /// <summary>
        /// Opening the SQLite connection creates the file.
        /// </summary>
        public void CreateDatabase()
        {
            // Opening an existing file just opens it, so calling CreateDatabase twice does not
            // fail in this stub, unlike SQL Server Compact, which throws when the file already
            // exists.
            using (var connection = new SqliteConnection(connectionString))
            {
                connection.Open();
            }
        }

        public void Dispose()
        {
        }
    }

    public class SqlCeTransaction : DbTransaction
    {
        private readonly SqlCeConnection connection;

        internal SqliteTransaction Inner { get; }

        internal SqlCeTransaction(SqlCeConnection connection, SqliteTransaction inner)
        {
            this.connection = connection;
            Inner = inner;
        }

        protected override DbConnection DbConnection => connection;
        public override IsolationLevel IsolationLevel => Inner.IsolationLevel;

        public override void Commit() => Inner.Commit();
        public override void Rollback() => Inner.Rollback();

        protected override void Dispose(bool disposing)
        {
            if (disposing) Inner.Dispose();
            base.Dispose(disposing);
        }
    }

    public class SqlCeCommand : DbCommand
    {
        private static readonly Regex SelectTop = new Regex(@"^\s*SELECT TOP \((\d+)\) (.*)$", RegexOptions.Singleline);

        private readonly SqliteCommand inner = new SqliteCommand();
        private SqlCeConnection connection;
        private SqlCeTransaction transaction;

        public override string CommandText
        {
            get => inner.CommandText;
            // The stored text is the rewritten one, so the getter gives back LIMIT rather than
            // what was set, unlike SQL Server Compact, which keeps the text as given. Only a
            // leading "SELECT TOP (n) " with single spaces is rewritten, e.g. "SELECT TOP (1)
            // [t0].[Id] FROM [T] AS [t0]" becomes "SELECT [t0].[Id] FROM [T] AS [t0] LIMIT 1"; a
            // TOP further into the text stays as it is.
            set => inner.CommandText = value == null ? null : SelectTop.Replace(value, "SELECT $2 LIMIT $1");
        }

        public override int CommandTimeout { get => inner.CommandTimeout; set => inner.CommandTimeout = value; }
        public override CommandType CommandType { get => inner.CommandType; set => inner.CommandType = value; }
        public override bool DesignTimeVisible { get => inner.DesignTimeVisible; set => inner.DesignTimeVisible = value; }
        public override UpdateRowSource UpdatedRowSource { get => inner.UpdatedRowSource; set => inner.UpdatedRowSource = value; }

        protected override DbConnection DbConnection
        {
            get => connection;
            set
            {
                connection = (SqlCeConnection)value;
                inner.Connection = connection?.Inner;
            }
        }

        protected override DbTransaction DbTransaction
        {
            get => transaction;
            set
            {
                transaction = (SqlCeTransaction)value;
                inner.Transaction = transaction?.Inner;
            }
        }

        protected override DbParameterCollection DbParameterCollection => inner.Parameters;

        protected override DbParameter CreateDbParameter() => inner.CreateParameter();
        public override void Cancel() => inner.Cancel();
        public override void Prepare() => inner.Prepare();
        public override int ExecuteNonQuery() => inner.ExecuteNonQuery();
        public override object ExecuteScalar() => inner.ExecuteScalar();

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
            => new SqlCeDataReader(inner.ExecuteReader(behavior));

        protected override void Dispose(bool disposing)
        {
            if (disposing) inner.Dispose();
            base.Dispose(disposing);
        }
    }

    public class SqlCeDataReader : DbDataReader
    {
        private readonly SqliteDataReader inner;

        internal SqlCeDataReader(SqliteDataReader inner) => this.inner = inner;

        public override int Depth => inner.Depth;
        public override int FieldCount => inner.FieldCount;
        public override bool HasRows => inner.HasRows;
        public override bool IsClosed => inner.IsClosed;
        public override int RecordsAffected => inner.RecordsAffected;
        public override object this[int ordinal] => inner[ordinal];
        public override object this[string name] => inner[name];

        public override void Close() => inner.Close();
        public override DataTable GetSchemaTable() => inner.GetSchemaTable();
        public override bool NextResult() => inner.NextResult();
        public override bool Read() => inner.Read();
        public override IEnumerator GetEnumerator() => inner.GetEnumerator();

        public override bool GetBoolean(int ordinal) => inner.GetBoolean(ordinal);
        public override byte GetByte(int ordinal) => inner.GetByte(ordinal);
        public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length) => inner.GetBytes(ordinal, dataOffset, buffer, bufferOffset, length);
        public override char GetChar(int ordinal) => inner.GetChar(ordinal);
        public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length) => inner.GetChars(ordinal, dataOffset, buffer, bufferOffset, length);
        public override string GetDataTypeName(int ordinal) => inner.GetDataTypeName(ordinal);
        public override DateTime GetDateTime(int ordinal) => inner.GetDateTime(ordinal);
        public override decimal GetDecimal(int ordinal) => inner.GetDecimal(ordinal);
        public override double GetDouble(int ordinal) => inner.GetDouble(ordinal);
        public override Type GetFieldType(int ordinal) => inner.GetFieldType(ordinal);
        public override float GetFloat(int ordinal) => inner.GetFloat(ordinal);
        public override Guid GetGuid(int ordinal) => inner.GetGuid(ordinal);
        public override short GetInt16(int ordinal) => inner.GetInt16(ordinal);
        public override int GetInt32(int ordinal) => inner.GetInt32(ordinal);
        public override long GetInt64(int ordinal) => inner.GetInt64(ordinal);
        public override string GetName(int ordinal) => inner.GetName(ordinal);
        public override int GetOrdinal(string name) => inner.GetOrdinal(name);
        public override string GetString(int ordinal) => inner.GetString(ordinal);
        public override object GetValue(int ordinal) => inner.GetValue(ordinal);
        public override int GetValues(object[] values) => inner.GetValues(values);
        public override bool IsDBNull(int ordinal) => inner.IsDBNull(ordinal);
    }
}
