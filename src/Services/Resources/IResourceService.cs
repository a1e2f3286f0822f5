/*
 * Access to named resources: open one as a stream, read its size, or list the names under a
 * folder.
 */
using System.Collections.Generic;
using System.IO;

namespace DrameVia.Services.Resources
{
    public interface IResourceService
    {
        Stream GetResourceStream(string name);
        long GetResourceSize(string resourceName);
        IEnumerable<string> GetResourceNamesFromFolder(string folderName);
    }
}
