// Stand-in for the Oracle client (Oracle.ManagedDataAccess) and its server: no Oracle server can be had
// here, so the connection is a PostgreSQL (+ orafce) connection through Npgsql. Only what the jobs call.
using System.Data;
using System.Data.Common;
using Npgsql;

namespace Oracle.ManagedDataAccess.Client
{
    public sealed class OracleConnection : DbConnection
    {
        internal readonly NpgsqlConnection Inner;

        public OracleConnection() : this(string.Empty) { }
        /// <summary>
        /// The string goes to Npgsql, so it takes Npgsql keywords such as Host and Username, not
        /// the Oracle client's Data Source and User Id.
        /// </summary>
        public OracleConnection(string connectionString) { Inner = new NpgsqlConnection(connectionString); }

        public override string ConnectionString { get => Inner.ConnectionString; set => Inner.ConnectionString = value; }
        public override string Database => Inner.Database;
        public override string DataSource => Inner.DataSource;
        /// <summary>
        /// Reports the PostgreSQL server's version, not an Oracle release.
        /// </summary>
        public override string ServerVersion => Inner.ServerVersion;
        public override ConnectionState State => Inner.State;
        public override void ChangeDatabase(string databaseName) => Inner.ChangeDatabase(databaseName);
        public override void Open() => Inner.Open();
        public override void Close() => Inner.Close();
        public new OracleCommand CreateCommand() => new OracleCommand(null, this);
        protected override DbCommand CreateDbCommand() => CreateCommand();
        public new OracleTransaction BeginTransaction() => (OracleTransaction)BeginDbTransaction(IsolationLevel.Unspecified);
        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) =>
            new OracleTransaction(this, Inner.BeginTransaction(isolationLevel));

        protected override void Dispose(bool disposing)
        {
            if (disposing) Inner.Dispose();
            base.Dispose(disposing);
        }
    }

    public sealed class OracleTransaction : DbTransaction
    {
        internal readonly NpgsqlTransaction Inner;
        private readonly OracleConnection moConnection;

        internal OracleTransaction(OracleConnection toConnection, NpgsqlTransaction toInner)
        {
            moConnection = toConnection;
            Inner = toInner;
        }

        public new OracleConnection Connection => moConnection;
        protected override DbConnection DbConnection => moConnection;
        public override IsolationLevel IsolationLevel => Inner.IsolationLevel;
        public override void Commit() => Inner.Commit();
        public override void Rollback() => Inner.Rollback();
    }
}
