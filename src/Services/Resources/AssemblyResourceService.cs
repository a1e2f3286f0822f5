using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Resources;
using DrameVia.Services.Resources;

namespace DrameVia.Services.Resources
{
    public class AssemblyResourceService: IResourceService
    {
        public Stream GetResourceStream(string baseName, string resourceId)
        {
            var ns = this.GetType().Assembly.GetName().Name;
            // Resource names are prefixed with the assembly name, e.g. baseName "Images" and
            // resourceId "logo.png" give "<assembly>.Images.logo.png".
            return this.GetType().Assembly.GetManifestResourceStream(ns + "." + baseName + "." + resourceId);
        }

        /// <summary>
        /// Opens the first embedded resource whose manifest name ends with name, e.g.
        /// "Logo_FENVERIX.jpg" finds "DrameVia.Images.Logo_FENVERIX.jpg"; null when none does.
        /// </summary>
        public Stream GetResourceStream(string name)
        {
            string resourceName = FindResourceName(name);
            if (resourceName == null)
                return null;
            return this.GetType().Assembly.GetManifestResourceStream(resourceName);
        }

        /// <summary>
        /// Length in bytes of the resource GetResourceStream(resourceName) opens, or 0 when there is
        /// none.
        /// </summary>
        public long GetResourceSize(string resourceName)
        {
            using (Stream stream = GetResourceStream(resourceName))
            {
                return stream == null ? 0 : stream.Length;
            }
        }

        /// <summary>
        /// Names of the resources embedded from one folder of the project (e.g. "Images" or
        /// "Data/Excel"), without the "&lt;assembly&gt;.&lt;folder&gt;." prefix, so each can be passed to
        /// GetResourceStream(string).
        /// </summary>
        public IEnumerable<string> GetResourceNamesFromFolder(string folderName)
        {
            var ns = this.GetType().Assembly.GetName().Name;
            string prefix = ns + "." + folderName.Trim('/', '\\').Replace('/', '.').Replace('\\', '.') + ".";
            return this.GetType().Assembly.GetManifestResourceNames()
                .Where(n => n.StartsWith(prefix, StringComparison.Ordinal))
                .Select(n => n.Substring(prefix.Length))
                .ToList();
        }

        private string FindResourceName(string name)
        {
            string[] names = this.GetType().Assembly.GetManifestResourceNames();
            // A match on "." + name comes first, so "logo.png" does not pick "biglogo.png".
            return names.FirstOrDefault(n => n.EndsWith("." + name, StringComparison.Ordinal))
                ?? names.FirstOrDefault(n => n.EndsWith(name, StringComparison.Ordinal));
        }
    }
}
