// Stand-in for Telerik UI for Xamarin's RadPopup / PopupBase / PlacementMode (Telerik.XamarinForms.Primitives), written from the app's callers.
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Telerik.XamarinForms.Primitives
{
    public enum PlacementMode
    {
        Center,
    }

    /// <summary>Base of the popups: IsOpen shows or hides them.</summary>
    public abstract class PopupBase : BindableObject
    {
        public static readonly BindableProperty IsOpenProperty = BindableProperty.Create(nameof(IsOpen), typeof(bool),
            typeof(PopupBase), false, BindingMode.TwoWay, propertyChanged: (b, o, n) => ((PopupBase)b).OnIsOpenChanged());

        public bool IsOpen { get => (bool)GetValue(IsOpenProperty); set => SetValue(IsOpenProperty, value); }

        protected abstract void OnIsOpenChanged();
    }

    /// <summary>
    /// A popup attached to a host view with the RadPopup.Popup attached property. It takes the host's
    /// BindingContext; while IsOpen is true its Content is shown centred on a modal page whose
    /// background is OutsideBackgroundColor (the dimmed page). A non-modal popup closes when the
    /// dimmed area is tapped.
    /// </summary>
    [ContentProperty(nameof(Content))]
    public class RadPopup : PopupBase
    {
        public static readonly BindableProperty PopupProperty = BindableProperty.CreateAttached("Popup", typeof(RadPopup),
            typeof(RadPopup), null, propertyChanged: OnPopupChanged);
        public static readonly BindableProperty IsModalProperty = BindableProperty.Create(nameof(IsModal), typeof(bool), typeof(RadPopup), false);
        public static readonly BindableProperty OutsideBackgroundColorProperty = BindableProperty.Create(nameof(OutsideBackgroundColor),
            typeof(Color), typeof(RadPopup), Color.Default);
        public static readonly BindableProperty PlacementProperty = BindableProperty.Create(nameof(Placement), typeof(PlacementMode),
            typeof(RadPopup), PlacementMode.Center);
        public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(RadPopup), null,
            propertyChanged: (b, o, n) => ((RadPopup)b).OnContentChanged((View)o, (View)n));

        public static RadPopup GetPopup(BindableObject host) => (RadPopup)host.GetValue(PopupProperty);
        public static void SetPopup(BindableObject host, RadPopup popup) => host.SetValue(PopupProperty, popup);

        readonly SemaphoreSlim gate = new SemaphoreSlim(1, 1);
        readonly ContentView presenter = new ContentView();
        PopupPage page;

        public bool IsModal { get => (bool)GetValue(IsModalProperty); set => SetValue(IsModalProperty, value); }
        public Color OutsideBackgroundColor { get => (Color)GetValue(OutsideBackgroundColorProperty); set => SetValue(OutsideBackgroundColorProperty, value); }
        public PlacementMode Placement { get => (PlacementMode)GetValue(PlacementProperty); set => SetValue(PlacementProperty, value); }
        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }

        /// <summary>The view that carries this popup (RadPopup.Popup), or null.</summary>
        internal VisualElement Host { get; private set; }

        static void OnPopupChanged(BindableObject host, object oldValue, object newValue)
        {
            if (oldValue is RadPopup old && old.Host == host)
            {
                host.BindingContextChanged -= old.OnHostBindingContextChanged;
                old.Host = null;
            }
            if (newValue is RadPopup popup && host is VisualElement element)
            {
                popup.Host = element;
                host.BindingContextChanged += popup.OnHostBindingContextChanged;
                SetInheritedBindingContext(popup, host.BindingContext);
            }
        }

        void OnHostBindingContextChanged(object sender, EventArgs e) => SetInheritedBindingContext(this, Host?.BindingContext);

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (Content != null)
                SetInheritedBindingContext(Content, BindingContext);
        }

        void OnContentChanged(View oldContent, View newContent)
        {
            presenter.Content = newContent;
            if (newContent != null)
                SetInheritedBindingContext(newContent, BindingContext);
        }

        protected override void OnIsOpenChanged() => _ = SyncPageAsync();

        // Pushes or pops the modal page until it matches IsOpen; serialised, since IsOpen may
        // flip again while a push or pop is still running.
        async Task SyncPageAsync()
        {
            await gate.WaitAsync();
            try
            {
                var navigation = Application.Current?.MainPage?.Navigation ?? Host?.Navigation;
                if (navigation == null)
                    return;
                if (IsOpen && page == null)
                {
                    presenter.HorizontalOptions = presenter.VerticalOptions = LayoutOptions.Center;
                    page = new PopupPage(this) { BackgroundColor = OutsideBackgroundColor, BindingContext = BindingContext };
                    await navigation.PushModalAsync(page, false);
                }
                else if (!IsOpen && page != null)
                {
                    var shown = page;
                    page = null;
                    if (navigation.ModalStack.LastOrDefault() == shown)
                        await navigation.PopModalAsync(false);
                    // unparented, the content would lose its view model and a two-way picker would
                    // write null back into it (Telerik's popup keeps its content's bindings)
                    presenter.BindingContext = BindingContext;
                    ((Grid)shown.Content).Children.Clear(); // frees the presenter for the next opening
                    shown.Content = null;
                }
            }
            finally
            {
                gate.Release();
            }
        }

        /// <summary>The dimmed full-screen page that shows an open popup.</summary>
        class PopupPage : ContentPage
        {
            readonly RadPopup popup;

            public PopupPage(RadPopup popup)
            {
                this.popup = popup;
                var backdrop = new Grid { Children = { popup.presenter } };
                var tap = new TapGestureRecognizer();
                tap.Tapped += (s, e) => { if (!popup.IsModal) popup.IsOpen = false; };
                backdrop.GestureRecognizers.Add(tap);
                Content = backdrop;
            }

            // Back closes a non-modal popup; a modal one stays until IsOpen turns false.
            protected override bool OnBackButtonPressed()
            {
                if (!popup.IsModal)
                    popup.IsOpen = false;
                return true;
            }
        }
    }
}
