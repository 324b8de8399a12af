/*
 * Predicate on one field. Not() and EqualsOr() change the operator of the comparison that follows;
 * every comparison hands its token to the parent T and returns it.
 */
using System;
namespace BrataRen.Framework.Services.SQLite
{
    public interface IExprDelegate
    {
        void ApplyExpr(Type sender, string token);
    }

    public interface IExpr<T> where T : IExprDelegate, ISubSelectDelegate
    {
        IExpr<T> Not();
        IExpr<T> EqualsOr();

        T Equals(string expression);
        T Equals(int value);
        T Equals(float value);
        T Equals(double value);
        T Equals(bool value);
        T Equals(DateTime value);

        T GreaterThan(int value);
        T GreaterThan(float value);
        T GreaterThan(double value);
        T GreaterThan(DateTime value);

        T LowerThan(int value);
        T LowerThan(float value);
        T LowerThan(double value);
        T LowerThan(DateTime value);

        T In(params string[] values);
        T In(params int[] values);
        T In(params float[] values);
        T In(params double[] values);
        T In(params DateTime[] values);
        ISubSelect<T> In();

        T Like(string wildcard);
        T Glob(string unixWildcard);

        T Between(int from, int to);
        T Between(float from, float to);
        T Between(double from, double to);
        T Between(DateTime from, DateTime to);

        /// <summary>
        /// Compares with another field, alias.fieldName, instead of a literal.
        /// </summary>
        T Equals(string alias, string fieldName);
        T GreaterThan(string alias, string fieldName);
        T LowerThan(string alias, string fieldName);
    }
}
