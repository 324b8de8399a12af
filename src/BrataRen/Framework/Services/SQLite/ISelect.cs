/*
 * A whole SELECT statement: it renders its command text and can be followed by a UNION with
 * another SELECT, whose End() comes back to this statement.
 */
namespace BrataRen.Framework.Services.SQLite
{
    public interface ISelect : ISqliteCommandBuilder, ISubSelectDelegate
    {
        ISubSelect<ISelect> Union();
    }
}
