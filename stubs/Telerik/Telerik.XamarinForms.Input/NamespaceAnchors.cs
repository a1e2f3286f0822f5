// Stand-in for Telerik UI for Xamarin namespaces that the app only imports (using), written from the app's callers.
// Each namespace holds one internal placeholder so that `using` resolves; no types of them are used.
namespace Telerik.XamarinForms.Input.Calendar { internal static class NamespaceAnchor { } }
namespace Telerik.XamarinForms.Effects.Keyboard { internal static class NamespaceAnchor { } }
