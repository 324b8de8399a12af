/*
 * Builds a simple CASE expression on one field, with K typing both the compared values and the
 * returned values. It hands the expression to the parent's ApplyCaseWhenThen together with its AS
 * alias. When adds branches in call order and returns this builder; Else or End finishes it and
 * returns the parent.
 */
using System.Collections.Generic;
using System.Text;
namespace BrataRen.Framework.Services.SQLite
{
    public class SelectCaseWhenThen<T, K> : ISelectCaseWhenThen<T, K>
        where T : ISelectCaseWhenThenDelegate
    {
        private readonly T _parent;

        private readonly string _fieldName;
        private readonly string _fieldAlias;
        private readonly string _asAlias;

        /// <summary>
        /// Null until Else runs; it is stored with its leading space so Apply can append it
        /// directly.
        /// </summary>
        private string _elseToken;
        private List<string> _whenTokens = new List<string>();

        public SelectCaseWhenThen(T parent, string fieldName, string fieldAlias = null, string asAlias = null)
        {
            _parent = parent;
            _fieldName = fieldName;
            _fieldAlias = fieldAlias;
            _asAlias = asAlias;
        }

        public ISelectCaseWhenThen<T, K> When(K value, K thenValue)
        {
            _whenTokens.Add("WHEN " + Helper.ApplyLiteral<K>(value) + " THEN " + Helper.ApplyLiteral<K>(thenValue));
            return this;
        }

        public T Else(K value)
        {
            // Else both stores the default and emits the expression, so End is not needed after
            // it.
            _elseToken = " ELSE " + Helper.ApplyLiteral<K>(value);
            Apply();
            return _parent;
        }

        public T End()
        {
            Apply();
            return _parent;
        }

        private void Apply()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("CASE " + Helper.ApplyFieldAlias(_fieldName, _fieldAlias));
            foreach (var token in _whenTokens)
            {
                sb.Append(" " + token);
            }
            if (_elseToken != null)
            {
                sb.Append(_elseToken);
            }
            // Two branches and an else give "CASE <field> WHEN <v1> THEN <t1> WHEN <v2> THEN <t2>
            // ELSE <e> END"; with no When calls and no Else the result is just "CASE <field> END".
            sb.Append(" END");

            _parent.ApplyCaseWhenThen(base.GetType(), sb.ToString(), _asAlias);
        }
    }
}
