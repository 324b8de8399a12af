/*
 * Conditional expression for HAVING conditions that can wrap its field in an aggregate function
 * and that reports its text through the parent's ApplyHavingExpr instead of ApplyExpr.
 */
namespace BrataRen.Framework.Services.SQLite
{
    public class HavingExpr<T> : ConditionalExpr<T>, IHavingExpr<T>, IConditionalExpr<T>, IExpr<T>, ISubSelectDelegate
        where T : IHavingExprDelegate, ISubSelectDelegate
    {
        private string _commandName;

        public HavingExpr(T parent, string fieldName, string fieldAlias = null, string commandName = null)
            : base(parent, fieldName, fieldAlias)
        {
            _commandName = commandName;
        }

        protected override void ApplyPartialToken(string valuePart, string rest)
        {
            // With commandName "COUNT" and field "id" the field part becomes "COUNT(id)", so a
            // plain GreaterThan produces "COUNT(id) > " followed by the literal; with no command
            // the field part is left unchanged.
            valuePart = (_commandName != null ? (_commandName + "(") : string.Empty) + valuePart + (_commandName != null ? ")" : string.Empty);
            ApplyToken(valuePart + " " + rest);
        }

        protected override void ApplyToken(string token)
        {
            _parent.ApplyHavingExpr(base.GetType(), token);
        }
    }
}
