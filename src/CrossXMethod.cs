/*
 * Gives the whole process one IXCrossCropImage, taken from DependencyService the first time
 * Current is read. If no platform implementation is registered, Current throws
 * NotImplementedException rather than returning null.
 */
using System;
using Xamarin.Forms;

namespace DrameVia
{
    /// <summary>
    /// Cross platform Media implemenations
    /// </summary>
    public class CrossXMethod
    {
        /// <summary>
        /// PublicationOnly lets racing threads each run CreateMedia, but only the first result is
        /// kept. A null result is kept as well, so later reads keep throwing.
        /// </summary>
        static readonly Lazy<IXCrossCropImage> Implementation = new Lazy<IXCrossCropImage>(() => CreateMedia(), System.Threading.LazyThreadSafetyMode.PublicationOnly);

        /// <summary>
        /// Current settings to use
        /// </summary>
        public static IXCrossCropImage Current
        {
            get
            {
                var ret = Implementation.Value;
                if (ret == null)
                {
                    throw NotImplementedInReferenceAssembly();
                }
                return ret;
            }
        }

        static IXCrossCropImage CreateMedia()
        {
            return DependencyService.Get<IXCrossCropImage>();
        }

        internal static Exception NotImplementedInReferenceAssembly()
        {
            return new NotImplementedException("This functionality is not implemented in the portable version of this assembly.  You should reference the NuGet package from your main application project in order to reference the platform-specific implementation.");
        }
    }
}
