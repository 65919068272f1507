// Stand-in for the Oracle client's data adapter (Oracle.ManagedDataAccess): ADO.NET's own DbDataAdapter
// over OracleCommand, so Fill behaves as it does with any provider.
using System.Data.Common;

namespace Oracle.ManagedDataAccess.Client
{
    public sealed class OracleDataAdapter : DbDataAdapter
    {
        public OracleDataAdapter() { }
        public OracleDataAdapter(OracleCommand selectCommand) { SelectCommand = selectCommand; }
        public OracleDataAdapter(string selectCommandText, OracleConnection selectConnection)
        {
            SelectCommand = new OracleCommand(selectCommandText, selectConnection);
        }

        public new OracleCommand SelectCommand
        {
            get => (OracleCommand)base.SelectCommand;
            set => base.SelectCommand = value;
        }
    }
}
