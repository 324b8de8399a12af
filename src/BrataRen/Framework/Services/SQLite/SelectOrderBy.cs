/*
 * Collects ORDER BY terms. Each term is a field, qualified through Helper.ApplyFieldAlias,
 * followed by the name of the OrderType value, or else RANDOM(). End() joins the terms with ", "
 * and hands them to the parent's ApplySelectOrderBy as one string.
 */
using System.Collections.Generic;
namespace BrataRen.Framework.Services.SQLite
{
    /**
     * ORDER BY terms, in the order they are given.
     */
    public class SelectOrderBy<T> : ISelectOrderBy<T>
        where T : ISelectOrderByDelegate
    {
        private readonly T _parent;
        private List<string> _tokens = new List<string>();

        public SelectOrderBy(T parent)
        {
            _parent = parent;
        }

        public ISelectOrderBy<T> Asc(string fieldName)
        {
            // The one-argument forms pass a null alias to the two-argument form.
            return Asc(null, fieldName);
        }

        public ISelectOrderBy<T> Asc(string fieldAlias, string fieldName)
        {
            _tokens.Add(Helper.ApplyFieldAlias(fieldName, fieldAlias) + " " + OrderType.ASC);
            return this;
        }

        public ISelectOrderBy<T> Desc(string fieldName)
        {
            return Desc(null, fieldName);
        }

        public ISelectOrderBy<T> Desc(string fieldAlias, string fieldName)
        {
            _tokens.Add(Helper.ApplyFieldAlias(fieldName, fieldAlias) + " " + OrderType.DESC);
            return this;
        }

        public ISelectOrderBy<T> Random()
        {
            // RANDOM() can sit among the other terms. Its position matters, because SQL ranks
            // earlier terms first.
            _tokens.Add("RANDOM()");
            return this;
        }

        public T End()
        {
            _parent.ApplySelectOrderBy(GetType(), string.Join(", ", _tokens.ToArray()));
            return _parent;
        }
    }
}
