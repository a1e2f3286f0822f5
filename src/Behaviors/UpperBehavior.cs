/*
 * Keeps an Entry's text in upper case by rewriting Text after every change; the handler is added
 * on attach and removed on detach, so a detached entry keeps no subscription.
 */
using System;
using Xamarin.Forms;

namespace DrameVia.Behaviors
{
    public class UpperBehavior : Behavior<Entry>
    {
        protected override void OnAttachedTo(Entry bindable)
        {
            bindable.TextChanged += HandleTextChanged;
            base.OnAttachedTo(bindable);
        }

        void HandleTextChanged(object sender, TextChangedEventArgs e)
        {
            ((Entry)sender).Text = e.NewTextValue?.ToUpper();
        }

        protected override void OnDetachingFrom(Entry bindable)
        {
            bindable.TextChanged -= HandleTextChanged;
            base.OnDetachingFrom(bindable);
        }
    }
}
