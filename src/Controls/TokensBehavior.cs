/*
 * Keeps a bindable Tokens collection and the attached RadAutoCompleteView's Tokens holding the
 * same items in both directions. Each sync replaces the whole target contents with the source's.
 * Each handler detaches both listeners around the copy and reattaches them afterwards. Without
 * that, the copy's own Clear and Add events would fire the opposite handler and copy back
 * endlessly.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Telerik.XamarinForms.Input;
using Xamarin.Forms;

namespace DrameVia.Controls
{
    public class TokensBehavior : Behavior<RadAutoCompleteView>
    {
        private RadAutoCompleteView acv;

        public static readonly BindableProperty TokensProperty =
           BindableProperty.Create("Tokens", typeof(ObservableCollection<object>), typeof(TokensBehavior), null,
           BindingMode.TwoWay, null, OnTokensPropertyChanged, null);


        public ObservableCollection<object> Tokens
        {
            get { return (ObservableCollection<object>)GetValue(TokensProperty); }
            set { SetValue(TokensProperty, value); }
        }

        protected override void OnAttachedTo(BindableObject bindable)
        {
            base.OnAttachedTo(bindable);
            // The control is kept here because every sync method reads its Tokens. Tokens should
            // therefore be bound only after this behavior is attached.
            acv = (RadAutoCompleteView)bindable;
        }

        protected override void OnDetachingFrom(BindableObject bindable)
        {
            base.OnDetachingFrom(bindable);
        }

        /// <summary>
        /// Moves the listener from the old collection to the new one and copies the new items into
        /// the control first. Setting Tokens to null leaves the control's tokens unchanged.
        /// </summary>
        static void OnTokensPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var previousCollection = oldValue as INotifyCollectionChanged;

            if (previousCollection != null)
            {
                previousCollection.CollectionChanged -= ((TokensBehavior)bindable).Tokens_CollectionChanged;
            }


            var newCollection = newValue as INotifyCollectionChanged;
            if (newCollection != null)
            {
                ((TokensBehavior)bindable).UpdateTransfer(newValue);
                newCollection.CollectionChanged += ((TokensBehavior)bindable).Tokens_CollectionChanged;
            }

        }

        void UpdateTransfer(object tokens)
        {
            // Removing before adding keeps at most one subscription, and the copy raises no echo
            // back into Tokens.
            acv.Tokens.CollectionChanged -= Tokens_CollectionChanged1;
            TokensBehavior.Transfer((ObservableCollection<object>)tokens, acv.Tokens);
            acv.Tokens.CollectionChanged += Tokens_CollectionChanged1;
        }

        void Tokens_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UnsubscribeFromEvents();
            TokensBehavior.Transfer(Tokens, acv.Tokens);
            SubscribeToEvents();
        }

        void Tokens_CollectionChanged1(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only Add, Reset and Remove trigger a copy back to Tokens; Replace and Move leave
            // Tokens unchanged.
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                case NotifyCollectionChangedAction.Reset:
                case NotifyCollectionChangedAction.Remove:
                    UnsubscribeFromEvents();
                    TokensBehavior.Transfer(acv.Tokens, Tokens);
                    SubscribeToEvents();
                    break;
            }
        }

        void SubscribeToEvents()
        {
            acv.Tokens.CollectionChanged += Tokens_CollectionChanged1;

            if (Tokens != null)
                Tokens.CollectionChanged += Tokens_CollectionChanged;
        }

        void UnsubscribeFromEvents()
        {
            acv.Tokens.CollectionChanged -= Tokens_CollectionChanged1;

            if (Tokens != null)
                Tokens.CollectionChanged -= Tokens_CollectionChanged;

        }

        /// <summary>
        /// If either collection is null, nothing changes. Otherwise target ends up with exactly
        /// source's items in order, raising one Reset followed by one Add per item.
        /// </summary>
        public static void Transfer(ObservableCollection<object> source, ObservableCollection<object> target)
        {
            if (source == null || target == null)
                return;

            target.Clear();

            foreach (var item in source)
            {
                target.Add(item);
            }
        }
    }
}
