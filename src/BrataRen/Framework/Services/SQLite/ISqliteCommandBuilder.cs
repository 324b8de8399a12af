/*
 * Contract for any builder that can render its accumulated query as command text.
 */
namespace BrataRen.Framework.Services.SQLite
{
    public interface ISqliteCommandBuilder
    {
        string GetCommandText();
    }
}
