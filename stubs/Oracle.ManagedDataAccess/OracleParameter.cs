// Stand-in for the Oracle client's parameters (Oracle.ManagedDataAccess): a name, a type and a value that
// OracleCommand hands on to PostgreSQL. Only what the jobs call.
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

namespace Oracle.ManagedDataAccess.Client
{
    public enum OracleDbType { Char, Date, Int32, Varchar2 }

    public sealed class OracleParameter : DbParameter
    {
        public OracleParameter() { }
        public OracleParameter(string parameterName, object obj) { ParameterName = parameterName; Value = obj; }
        public OracleParameter(string parameterName, OracleDbType oraType) { ParameterName = parameterName; OracleDbType = oraType; }
        public OracleParameter(string parameterName, OracleDbType oraType, object obj, ParameterDirection direction)
        {
            ParameterName = parameterName;
            OracleDbType = oraType;
            Value = obj;
            Direction = direction;
        }

        public OracleParameter(string parameterName, OracleDbType oraType, int size, object obj, ParameterDirection direction)
            : this(parameterName, oraType, obj, direction) { Size = size; }

        /// <summary>
        /// Setting OracleDbType here leaves DbType unchanged, and OracleCommand ignores both,
        /// typing each parameter by its value; in the Oracle client the two stay in step.
        /// </summary>
        public OracleDbType? OracleDbType { get; set; }
        public override DbType DbType { get; set; } = DbType.String;
        /// <summary>
        /// Output and return directions are kept, but OracleCommand sends each parameter as input
        /// and writes no value back, unlike the Oracle client, which fills Value after the run.
        /// </summary>
        public override ParameterDirection Direction { get; set; } = ParameterDirection.Input;
        public override bool IsNullable { get; set; } = true;
        public override string ParameterName { get; set; } = string.Empty;
        public override int Size { get; set; }
        public override string SourceColumn { get; set; } = string.Empty;
        public override bool SourceColumnNullMapping { get; set; }
        public override object Value { get; set; }
        public override void ResetDbType() { DbType = DbType.String; }
        /// <summary>
        /// Only clears Value; the Oracle client's Dispose frees the parameter's resources.
        /// </summary>
        public void Dispose() { Value = null; }
    }

    public sealed class OracleParameterCollection : DbParameterCollection
    {
        private readonly List<OracleParameter> maItems = new List<OracleParameter>();

        public OracleParameter Add(OracleParameter toParameter) { maItems.Add(toParameter); return toParameter; }
        public OracleParameter Add(string tcName, object toValue) => Add(new OracleParameter(tcName, toValue));
        public OracleParameter Add(string tcName, OracleDbType tnType) => Add(new OracleParameter(tcName, tnType));
        public void AddRange(OracleParameter[] taParameters) => maItems.AddRange(taParameters);
        public new OracleParameter this[int index] => maItems[index];

        public override int Count => maItems.Count;
        public override object SyncRoot => maItems;
        public override int Add(object value) { maItems.Add((OracleParameter)value); return maItems.Count - 1; }
        public override void AddRange(System.Array values) { foreach (object loValue in values) Add(loValue); }
        public override void Clear() => maItems.Clear();
        public override bool Contains(object value) => maItems.Contains((OracleParameter)value);
        public override bool Contains(string value) => IndexOf(value) >= 0;
        public override void CopyTo(System.Array array, int index) => ((ICollection)maItems).CopyTo(array, index);
        public override IEnumerator GetEnumerator() => maItems.GetEnumerator();
        public override int IndexOf(object value) => maItems.IndexOf((OracleParameter)value);
        public override int IndexOf(string parameterName) =>
            maItems.FindIndex(p => string.Equals(p.ParameterName, parameterName, System.StringComparison.OrdinalIgnoreCase));
        public override void Insert(int index, object value) => maItems.Insert(index, (OracleParameter)value);
        public override void Remove(object value) => maItems.Remove((OracleParameter)value);
        public override void RemoveAt(int index) => maItems.RemoveAt(index);
        public override void RemoveAt(string parameterName) => maItems.RemoveAt(IndexOf(parameterName));
        protected override DbParameter GetParameter(int index) => maItems[index];
        protected override DbParameter GetParameter(string parameterName) => maItems[IndexOf(parameterName)];
        protected override void SetParameter(int index, DbParameter value) => maItems[index] = (OracleParameter)value;
        protected override void SetParameter(string parameterName, DbParameter value) => maItems[IndexOf(parameterName)] = (OracleParameter)value;
    }
}
