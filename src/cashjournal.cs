using Oracle.ManagedDataAccess.Client;

namespace cashandjournal
{
    public partial class cashjournal : BLL.BllDisposable
    {
        /// <summary>
        /// Parameterless constructor adds nothing; setup comes from BllDisposable.
        /// </summary>
        public cashjournal()
        {
        }

    }
}
