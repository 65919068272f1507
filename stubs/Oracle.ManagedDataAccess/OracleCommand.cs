// Stand-in for the Oracle client's command (Oracle.ManagedDataAccess): it turns the Oracle statement and its
// :name placeholders into a PostgreSQL statement with $n parameters and runs it through Npgsql. What is valid
// Oracle but not PostgreSQL is adapted in Rewrite, and only there.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text.RegularExpressions;
using Npgsql;
using NpgsqlTypes;

namespace Oracle.ManagedDataAccess.Client
{
    public sealed class OracleCommand : DbCommand
    {
        public OracleCommand() { }
        public OracleCommand(string cmdText, OracleConnection conn) { CommandText = cmdText; Connection = conn; }

        public override string CommandText { get; set; }
        public override int CommandTimeout { get; set; } = 30;
        public override CommandType CommandType { get; set; } = CommandType.Text;
        public override bool DesignTimeVisible { get; set; }
        public override UpdateRowSource UpdatedRowSource { get; set; }
        public new OracleConnection Connection { get; set; }
        public new OracleParameterCollection Parameters { get; } = new OracleParameterCollection();
        public new OracleTransaction Transaction { get; set; }
        /// <summary>True: placeholders take the parameter of their name; false: the n-th placeholder takes the n-th parameter.</summary>
        public bool BindByName { get; set; }
        /// <summary>Above zero: each parameter holds an array and the statement runs once per element.</summary>
        public int ArrayBindCount { get; set; }

        protected override DbConnection DbConnection { get => Connection; set => Connection = (OracleConnection)value; }
        protected override DbParameterCollection DbParameterCollection => Parameters;
        protected override DbTransaction DbTransaction { get => Transaction; set => Transaction = (OracleTransaction)value; }
        public override void Cancel() { }
        public override void Prepare() { }
        protected override DbParameter CreateDbParameter() => new OracleParameter();

        public override int ExecuteNonQuery()
        {
            if (ArrayBindCount <= 0)
                return Build(-1).ExecuteNonQuery();
            int lnRows = 0;
            for (int lnIndex = 0; lnIndex < ArrayBindCount; lnIndex++)
                lnRows += Build(lnIndex).ExecuteNonQuery();
            return lnRows;
        }

        public override object ExecuteScalar() => Build(-1).ExecuteScalar();

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior) => Build(-1).ExecuteReader(behavior);

        // The PostgreSQL command for one run (tnRow: the element of an array bind, or -1).
        private NpgsqlCommand Build(int tnRow)
        {
            var loCommand = new NpgsqlCommand { Connection = Connection.Inner, Transaction = Transaction?.Inner, CommandTimeout = CommandTimeout };
            var laNames = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
            // Quoted literals are set aside as '<n>' while the rules and the placeholders are applied.
            var laLiterals = new List<string>();
            string lcSql = Regex.Replace(CommandText ?? string.Empty, @"'(?:[^']|'')*'", m =>
            {
                laLiterals.Add(m.Value);
                return "'" + (laLiterals.Count - 1) + "'";
            });
            lcSql = Regex.Replace(Rewrite(lcSql), @"(?<![:\w]):([A-Za-z_]\w*)", m =>
            {
                string lcName = m.Groups[1].Value;
                if (BindByName && laNames.TryGetValue(lcName, out int lnKnown))
                    return "$" + lnKnown;
                int lnPosition = loCommand.Parameters.Count;
                OracleParameter loParameter = BindByName
                    ? Parameters[Parameters.IndexOf(lcName)]
                    : Parameters[lnPosition];
                loCommand.Parameters.Add(ToNpgsql(loParameter, tnRow));
                laNames[lcName] = lnPosition + 1;
                return "$" + (lnPosition + 1);
            });
            loCommand.CommandText = Regex.Replace(lcSql, @"'(\d+)'", m => laLiterals[int.Parse(m.Groups[1].Value)]);
            return loCommand;
        }

        private static NpgsqlParameter ToNpgsql(OracleParameter toParameter, int tnRow)
        {
            object loValue = toParameter.Value;
            if (tnRow >= 0 && loValue is Array laValues)
                loValue = laValues.GetValue(tnRow);
            if (loValue == null || loValue == DBNull.Value)
                return new NpgsqlParameter { Value = DBNull.Value, NpgsqlDbType = NpgsqlDbType.Unknown };
            if (loValue is DateTime ldValue)
                return new NpgsqlParameter { Value = DateTime.SpecifyKind(ldValue, DateTimeKind.Unspecified), NpgsqlDbType = NpgsqlDbType.Timestamp };
            if (loValue is string || loValue is char)
                // Sent untyped, so the server converts it to the type of what it is compared with, as Oracle does.
                return new NpgsqlParameter { Value = loValue.ToString(), NpgsqlDbType = NpgsqlDbType.Unknown };
            return new NpgsqlParameter { Value = loValue };
        }

        // Oracle syntax that PostgreSQL (+ orafce) does not take, rewritten in the statement whose literals are set aside.
        private static string Rewrite(string tcSql)
        {
            // Bare SYSDATE is orafce's function SYSDATE().
            tcSql = Regex.Replace(tcSql, @"\bSYSDATE\b(?!\s*\()", "SYSDATE()", RegexOptions.IgnoreCase);
            // VARCHAR2(n), NVARCHAR2(n) and NUMBER in casts.
            tcSql = Regex.Replace(tcSql, @"\bN?VARCHAR2\b", "varchar", RegexOptions.IgnoreCase);
            tcSql = Regex.Replace(tcSql, @"\bAS\s+NUMBER\b", "AS numeric", RegexOptions.IgnoreCase);
            // Oracle folds a double-quoted all-upper-case identifier like an unquoted one; PostgreSQL folds to lower case.
            tcSql = Regex.Replace(tcSql, "\"([A-Z][A-Z0-9_$#]*)\"", m => m.Groups[1].Value.ToLowerInvariant());
            // A number glued to a keyword (500AND).
            tcSql = Regex.Replace(tcSql, @"\b(\d+(?:\.\d+)?)(AND|OR|THEN|ELSE|END|WHEN|FROM)\b", "$1 $2", RegexOptions.IgnoreCase);
            // A subquery in FROM or JOIN without an alias, which PostgreSQL 15 requires.
            foreach (Match loMatch in Regex.Matches(tcSql, @"\b(?:FROM|JOIN)\s*\(\s*SELECT\b", RegexOptions.IgnoreCase | RegexOptions.RightToLeft))
            {
                int lnDepth = 0, lnEnd = tcSql.IndexOf('(', loMatch.Index);
                for (; lnEnd < tcSql.Length; lnEnd++)
                {
                    lnDepth += tcSql[lnEnd] == '(' ? 1 : tcSql[lnEnd] == ')' ? -1 : 0;
                    if (lnDepth == 0) break;
                }
                if (lnEnd < tcSql.Length && Regex.IsMatch(tcSql.Substring(lnEnd + 1),
                    @"^\s*($|[),;]|(WHERE|GROUP|ORDER|UNION|MINUS|INTERSECT|HAVING|CONNECT|START|INNER|LEFT|RIGHT|FULL|CROSS|JOIN|ON)\b)", RegexOptions.IgnoreCase))
                    tcSql = tcSql.Insert(lnEnd + 1, " sq" + loMatch.Index);
            }
            // An integer selected as a column (0 AS X) is an Oracle NUMBER, read as decimal; PostgreSQL would make it int4.
            tcSql = Regex.Replace(tcSql, @"(?<=(?:\bSELECT|,)\s*)(-?\d+)(?=\s+AS\s+\w)", "CAST($1 AS numeric)", RegexOptions.IgnoreCase);
            // ROWID (not as an alias) is the row's physical address, PostgreSQL's ctid, read as text.
            tcSql = Regex.Replace(tcSql, @"(?<!\bAS\s+)\bROWID\b", "ctid::text", RegexOptions.IgnoreCase);
            // ROWNUM = 1 as the last condition of a subquery: LIMIT 1.
            tcSql = Regex.Replace(tcSql, @"\bROWNUM\s*=\s*1(?=\s*\))", "true LIMIT 1", RegexOptions.IgnoreCase);
            // TRIM of a date or number: Oracle converts it to text first (PostgreSQL's TRIM takes text only).
            tcSql = Regex.Replace(tcSql, @"\bTRIM\s*\((?!\s*(LEADING|TRAILING|BOTH)\b)", "TRIM(''||", RegexOptions.IgnoreCase);
            // Division of two integer literals (5/24/60) is exact in Oracle, integer division in PostgreSQL.
            tcSql = Regex.Replace(tcSql, @"(?<![\w.'$])(\d+)(?=\s*/\s*\d)", "$1.0");
            // Oracle (+) outer joins in a comma FROM list: the list becomes CROSS JOINs, each (+) table a LEFT JOIN on its conditions.
            return OuterJoins(tcSql);
        }

        private static string OuterJoins(string tcSql)
        {
            const string lcCondition = @"(\w+)\.\w+\s*\(\s*\+\s*\)\s*=\s*[\w.']+|[\w.']+\s*=\s*(\w+)\.\w+\s*\(\s*\+\s*\)";
            var laConditions = Regex.Matches(tcSql, lcCondition);
            if (laConditions.Count == 0)
                return tcSql;
            int Depth(int tnAt) => tcSql.Take(tnAt).Sum(c => c == '(' ? 1 : c == ')' ? -1 : 0);
            int lnDepth = Depth(laConditions[0].Index);
            Match loFrom = Regex.Matches(tcSql.Substring(0, laConditions[0].Index), @"\bFROM\b", RegexOptions.IgnoreCase).Last(m => Depth(m.Index) == lnDepth);
            Match loWhere = Regex.Matches(tcSql, @"\bWHERE\b", RegexOptions.IgnoreCase).First(m => m.Index > loFrom.Index && Depth(m.Index) == lnDepth);
            var laItems = new List<string>();
            for (int lnAt = loFrom.Index + 4, lnStart = lnAt; lnAt <= loWhere.Index; lnAt++)
                if (lnAt == loWhere.Index || tcSql[lnAt] == ',' && Depth(lnAt) == lnDepth)
                {
                    laItems.Add(tcSql.Substring(lnStart, lnAt - lnStart).Trim());
                    lnStart = lnAt + 1;
                }
            string lcJoins = string.Empty;
            foreach (string lcItem in laItems.ToList())
            {
                string lcAlias = Regex.Match(lcItem, @"(\w+)$").Value;
                var laOn = laConditions.Where(m => string.Equals(m.Groups[1].Value + m.Groups[2].Value, lcAlias, StringComparison.OrdinalIgnoreCase)).ToList();
                if (laOn.Count == 0) continue;
                laItems.Remove(lcItem);
                lcJoins += " LEFT JOIN " + lcItem + " ON " + string.Join(" AND ", laOn.Select(m => Regex.Replace(m.Value, @"\(\s*\+\s*\)", ""))) + " ";
            }
            return tcSql.Substring(0, loFrom.Index + 4) + " " + string.Join(" CROSS JOIN ", laItems) + lcJoins + Regex.Replace(tcSql.Substring(loWhere.Index), lcCondition, "1=1");
        }
    }
}
