using System.IO;
using System.Resources;
using DrameVia.Services.Resources;
using Telerik.XamarinForms.Primitives.LegendPresenter;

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
    }
}
