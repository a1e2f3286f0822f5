/*
 * Passes a stream and file name to a viewer and returns a boolean result.
 */
using System.IO;
using System.Threading.Tasks;

namespace DrameVia.Services
{
    public interface IFileViewerService
    {
        Task<bool> View(Stream stream, string filename);
    }
}
