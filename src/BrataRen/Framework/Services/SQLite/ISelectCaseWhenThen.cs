/*
 * CASE field WHEN value THEN value ... [ELSE value] END in a SELECT field list.
 */
using System;
namespace BrataRen.Framework.Services.SQLite
{
    public interface ISelectCaseWhenThenDelegate
    {
        void ApplyCaseWhenThen(Type sender, string token, string asAlias);
    }

    public interface ISelectCaseWhenThen<T, K> where T : ISelectCaseWhenThenDelegate
    {
        ISelectCaseWhenThen<T, K> When(K value, K thenValue);
        T Else(K value);
        T End();
    }
}
