// Stand-in for Telerik UI for Xamarin namespaces that the app only imports (using), written from the app's callers.
// Each namespace holds one internal placeholder so that `using` resolves; no types of them are used.
namespace Telerik.XamarinForms.Common.Imaging { internal static class NamespaceAnchor { } }
namespace Telerik.Data.Core { internal static class NamespaceAnchor { } }
