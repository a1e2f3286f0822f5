using System;
using Xamarin.Forms;

namespace DrameVia.Controls
{
    /// <summary>
    /// WebView with a bindable address held as text.
    /// </summary>
    public class CustomWebView:WebView
    {

        #region Public Properties
        /// <summary>
        /// Source of the HTML to show
        /// </summary>
        public static readonly BindableProperty UriProperty = BindableProperty.Create(
            propertyName: "Uri",
            returnType: typeof(string),
            declaringType: typeof(CustomWebView),
            defaultValue: default(string),
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: (bindable, oldValue, newValue) => ((CustomWebView)bindable).Source = new System.Uri(System.IO.Path.Combine(AppContext.BaseDirectory, (string)newValue)).AbsoluteUri);

        /// <summary>
        /// A file shipped with the app (beside it); setting it loads the file into Source.
        /// </summary>
        public string Uri
        {
            get { return (string)GetValue(UriProperty); }
            set { SetValue(UriProperty, value); }
        }
        #endregion
    }
}
