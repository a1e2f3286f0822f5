/*
 * Supplies the file path that the SQLite database uses.
 */
namespace DrameVia.Services.Sqlite
{
    public interface IPathService
    {
        string GetDatabasePath();
    }
}
