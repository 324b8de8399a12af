/*
 * Collects GROUP BY fields, optionally qualified through Helper.ApplyFieldAlias. End() joins them
 * with ", " and passes that single string to the parent's ApplySelectGroupBy, then returns the
 * parent so the chain continues.
 */
using System.Collections.Generic;
namespace BrataRen.Framework.Services.SQLite
{
    /**
     * GROUP BY fields, in the order they are given.
     */
    public class SelectGroupBy<T> : ISelectGroupBy<T>
        where T : ISelectGroupByDelegate
    {
        private readonly T _parent;
        private List<string> _tokens = new List<string>();

        public SelectGroupBy(T parent)
        {
            _parent = parent;
        }

        public ISelectGroupBy<T> SetField(string fieldName)
        {
            _tokens.Add(fieldName);
            return this;
        }

        public ISelectGroupBy<T> SetField(string fieldAlias, string fieldName)
        {
            _tokens.Add(Helper.ApplyFieldAlias(fieldName, fieldAlias));
            return this;
        }

        public T End()
        {
            // Fields x then y reach the parent as "x, y", in the order they were added.
            _parent.ApplySelectGroupBy(GetType(), string.Join(", ", _tokens.ToArray()));
            return _parent;
        }
    }
}
