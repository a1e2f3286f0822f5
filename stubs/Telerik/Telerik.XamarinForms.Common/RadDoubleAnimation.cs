// Stand-in for Telerik UI for Xamarin's RadDoubleAnimation (Telerik.XamarinForms.Common), written from the app's callers.
using System;
using System.Reflection;
using Xamarin.Forms;

namespace Telerik.XamarinForms.Common
{
    /// <summary>
    /// Animates a double property (PropertyPath, e.g. "Opacity") of Target from From to To over
    /// Duration milliseconds. RadBusyIndicator plays its Animations while it is busy.
    /// </summary>
    public class RadDoubleAnimation
    {
        readonly string name = "RadDoubleAnimation" + Guid.NewGuid().ToString("N");
        double? restoreValue;

        public object Target { get; set; }
        public string PropertyPath { get; set; }
        public double From { get; set; }
        public double To { get; set; }
        public int Duration { get; set; }
        public bool RepeatForever { get; set; }
        public bool AutoReverse { get; set; }

        internal void Start(IAnimatable owner)
        {
            var target = Target as BindableObject;
            var property = FindProperty(target);
            if (property == null)
                return;
            restoreValue = restoreValue ?? (double)target.GetValue(property);
            var forward = new Animation(v => target.SetValue(property, v), From, To);
            var run = !AutoReverse ? forward : new Animation
            {
                { 0, 0.5, forward },
                { 0.5, 1, new Animation(v => target.SetValue(property, v), To, From) }
            };
            var length = (uint)Math.Max(1, Duration) * (AutoReverse ? 2u : 1u);
            try { run.Commit(owner, name, length: length, repeat: () => RepeatForever); }
            catch (InvalidOperationException) { } // no platform ticker (Forms not initialised): the target stays still
        }

        internal void Stop(IAnimatable owner)
        {
            try { owner.AbortAnimation(name); }
            catch (InvalidOperationException) { }
            var target = Target as BindableObject;
            var property = FindProperty(target);
            if (property != null && restoreValue != null)
                target.SetValue(property, restoreValue.Value);
            restoreValue = null;
        }

        BindableProperty FindProperty(BindableObject target)
        {
            if (target == null || string.IsNullOrEmpty(PropertyPath))
                return null;
            var field = target.GetType().GetField(PropertyPath + "Property",
                BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy);
            return field?.GetValue(null) is BindableProperty property && property.ReturnType == typeof(double) ? property : null;
        }
    }
}
