/*
 * Gathers the ON conditions of a join and, in End, hands the whole join clause to the parent's
 * ApplyJoinOrSubQueryExpr before returning the parent.
 */
using System.Linq;
namespace BrataRen.Framework.Services.SQLite
{
    public class JoinOrSubQueryExprScope<T> : ConditionalExprScope<T>, IJoinOrSubQueryExprScope<T>, IConditionalExprScope<T>, IConditionalExprDelegate, ISubSelectDelegate, IExprDelegate
        where T : IJoinOrSubQueryExprDelegate, ISubSelectDelegate
    {
        private string _tableName;
        private string _tableAlias;

        private string _joinOpr;

        public JoinOrSubQueryExprScope(T parent, string joinOpr, string tableName, string tableAlias)
            : base(parent)
        {
            _joinOpr = joinOpr;
            _tableName = tableName;
            _tableAlias = tableAlias;
        }

        public override T End()
        {
            // With join operator "LEFT JOIN" and the single token "a.id = b.id", this yields "LEFT
            // JOIN ", then the aliased table, then " ON (a.id = b.id) " with its trailing space;
            // several tokens are joined by single spaces.
            _parent.ApplyJoinOrSubQueryExpr(base.GetType(), _joinOpr + " " + Helper.ApplyTableAlias(_tableName, _tableAlias) + " ON (" + string.Join(" ", _tokens.ToArray()) + ") ");
            return _parent;
        }

        protected override void ApplyToken(string token)
        {
            // Tokens coming through ApplyToken go to the parent's ApplyConditionalExpr instead of
            // _tokens, so they are not part of the ON clause.
            _parent.ApplyConditionalExpr(base.GetType(), token);
        }
    }
}
