// Stand-in for Telerik UI for Xamarin's RadBusyIndicator (Telerik.XamarinForms.Primitives), written from the app's callers.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Telerik.XamarinForms.Common;
using Xamarin.Forms;

namespace Telerik.XamarinForms.Primitives
{
    /// <summary>The look of the busy animation. Only the kinds the app names; all are drawn as a spinner here.</summary>
    public enum AnimationType
    {
        Animation1 = 1,
        Animation4 = 4,
        Animation5 = 5,
        Animation9 = 9,
        Animation10 = 10,
    }

    /// <summary>
    /// Shows a running animation (AnimationContent, an ActivityIndicator) with BusyContent
    /// (usually a message Label) under it while IsBusy is true, and plays Animations meanwhile.
    /// Content holds that layout; a BusyContentTemplate replaces it as the control's template,
    /// where {TemplateBinding AnimationContent} / {TemplateBinding BusyContent} place the two parts.
    /// </summary>
    public class RadBusyIndicator : ContentView
    {
        public static readonly BindableProperty IsBusyProperty = BindableProperty.Create(nameof(IsBusy), typeof(bool),
            typeof(RadBusyIndicator), false, propertyChanged: (b, o, n) => ((RadBusyIndicator)b).UpdateBusy());
        public static readonly BindableProperty AnimationTypeProperty = BindableProperty.Create(nameof(AnimationType),
            typeof(AnimationType), typeof(RadBusyIndicator), AnimationType.Animation1);
        public static readonly BindableProperty AnimationContentColorProperty = BindableProperty.Create(nameof(AnimationContentColor),
            typeof(Color), typeof(RadBusyIndicator), Color.Default, propertyChanged: (b, o, n) => ((RadBusyIndicator)b).UpdateAnimationContent());
        public static readonly BindableProperty AnimationContentWidthRequestProperty = BindableProperty.Create(nameof(AnimationContentWidthRequest),
            typeof(double), typeof(RadBusyIndicator), -1d, propertyChanged: (b, o, n) => ((RadBusyIndicator)b).UpdateAnimationContent());
        public static readonly BindableProperty AnimationContentHeightRequestProperty = BindableProperty.Create(nameof(AnimationContentHeightRequest),
            typeof(double), typeof(RadBusyIndicator), -1d, propertyChanged: (b, o, n) => ((RadBusyIndicator)b).UpdateAnimationContent());
        public static readonly BindableProperty AnimationContentProperty = BindableProperty.Create(nameof(AnimationContent), typeof(View),
            typeof(RadBusyIndicator), null, propertyChanged: (b, o, n) => ((RadBusyIndicator)b).UpdateParts());
        public static readonly BindableProperty BusyContentProperty = BindableProperty.Create(nameof(BusyContent), typeof(View),
            typeof(RadBusyIndicator), null, propertyChanged: (b, o, n) => ((RadBusyIndicator)b).UpdateParts());
        public static readonly BindableProperty BusyContentTemplateProperty = BindableProperty.Create(nameof(BusyContentTemplate),
            typeof(ControlTemplate), typeof(RadBusyIndicator), null, propertyChanged: (b, o, n) => ((RadBusyIndicator)b).UpdateParts());

        readonly Grid layout = new Grid { RowSpacing = 4, RowDefinitions = { new RowDefinition { Height = GridLength.Auto }, new RowDefinition { Height = GridLength.Auto } } };
        readonly ContentView busyContentHost = new ContentView { HorizontalOptions = LayoutOptions.Center };

        public RadBusyIndicator()
        {
            Animations = new ObservableCollection<RadDoubleAnimation>();
            AnimationContent = new ActivityIndicator { HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center };
            Grid.SetRow(busyContentHost, 1);
            UpdateParts();
        }

        public bool IsBusy { get => (bool)GetValue(IsBusyProperty); set => SetValue(IsBusyProperty, value); }
        public AnimationType AnimationType { get => (AnimationType)GetValue(AnimationTypeProperty); set => SetValue(AnimationTypeProperty, value); }
        public Color AnimationContentColor { get => (Color)GetValue(AnimationContentColorProperty); set => SetValue(AnimationContentColorProperty, value); }
        public double AnimationContentWidthRequest { get => (double)GetValue(AnimationContentWidthRequestProperty); set => SetValue(AnimationContentWidthRequestProperty, value); }
        public double AnimationContentHeightRequest { get => (double)GetValue(AnimationContentHeightRequestProperty); set => SetValue(AnimationContentHeightRequestProperty, value); }
        public View AnimationContent { get => (View)GetValue(AnimationContentProperty); set => SetValue(AnimationContentProperty, value); }
        public View BusyContent { get => (View)GetValue(BusyContentProperty); set => SetValue(BusyContentProperty, value); }
        public ControlTemplate BusyContentTemplate { get => (ControlTemplate)GetValue(BusyContentTemplateProperty); set => SetValue(BusyContentTemplateProperty, value); }

        /// <summary>Played while IsBusy is true (e.g. an Opacity pulse on the BusyContent label).</summary>
        public IList<RadDoubleAnimation> Animations { get; }

        // Puts AnimationContent and BusyContent either into the built-in layout (Content) or, when
        // BusyContentTemplate is set, leaves them to that template (a view has one parent only).
        void UpdateParts()
        {
            layout.Children.Clear();
            busyContentHost.Content = null;
            if (BusyContentTemplate != null)
            {
                Content = null;
                ControlTemplate = BusyContentTemplate;
            }
            else
            {
                ControlTemplate = null;
                if (AnimationContent != null)
                    layout.Children.Add(AnimationContent);
                busyContentHost.Content = BusyContent;
                layout.Children.Add(busyContentHost);
                // In this stub Content is replaced by the busy layout, and UpdateBusy hides both
                // parts while IsBusy is false, so nothing is shown then. The library instead shows
                // the indicator's own Content whenever it is not busy.
                Content = layout;
            }
            UpdateAnimationContent();
            UpdateBusy();
        }

        void UpdateAnimationContent()
        {
            if (AnimationContent == null)
                return;
            AnimationContent.WidthRequest = AnimationContentWidthRequest;
            AnimationContent.HeightRequest = AnimationContentHeightRequest;
            if (AnimationContent is ActivityIndicator spinner)
                spinner.Color = AnimationContentColor;
        }

        void UpdateBusy()
        {
            if (AnimationContent is ActivityIndicator spinner)
                spinner.IsRunning = IsBusy;
            if (AnimationContent != null)
                AnimationContent.IsVisible = IsBusy;
            busyContentHost.IsVisible = IsBusy;
            foreach (var animation in Animations ?? new RadDoubleAnimation[0])
            {
                if (IsBusy)
                    animation.Start(this);
                else
                    animation.Stop(this);
            }
        }
    }
}
