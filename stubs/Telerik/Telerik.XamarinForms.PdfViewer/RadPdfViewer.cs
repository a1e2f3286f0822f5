// Stand-in for Telerik UI for Xamarin's RadPdfViewer and its toolbar (Telerik.XamarinForms.PdfViewer), written from the app's callers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace Telerik.XamarinForms.PdfViewer
{
    /// <summary>
    /// Shows a PDF file (Source, a file path) as its name and the current page, "page 2 of 5";
    /// the page count is read from the file's page objects. The toolbar items page through it.
    /// </summary>
    public class RadPdfViewer : ContentView
    {
        public static readonly BindableProperty SourceProperty = BindableProperty.Create(nameof(Source), typeof(string), typeof(RadPdfViewer), null,
            propertyChanged: (b, o, n) => ((RadPdfViewer)b).Load());

        readonly Label title = new Label { FontAttributes = FontAttributes.Bold };
        readonly Label status = new Label();
        int pageCount, page;
        bool singlePage, fitToWidth;

        public RadPdfViewer()
        {
            Content = new StackLayout { Padding = 8, Children = { title, status } };
            Load();
        }

        /// <summary>Path of the PDF file to show.</summary>
        public string Source { get => (string)GetValue(SourceProperty); set => SetValue(SourceProperty, value); }

        internal void GoToPage(int number)
        {
            if (pageCount > 0)
                page = Math.Max(1, Math.Min(pageCount, number));
            Update();
        }

        internal void NextPage() => GoToPage(page + 1);
        internal void PreviousPage() => GoToPage(page - 1);

        internal void FitToWidth()
        {
            fitToWidth = true;
            Update();
        }

        internal void ToggleLayoutMode()
        {
            singlePage = !singlePage;
            Update();
        }

        void Load()
        {
            pageCount = 0;
            try
            {
                if (!string.IsNullOrEmpty(Source) && File.Exists(Source))
                    pageCount = Regex.Matches(Encoding.ASCII.GetString(File.ReadAllBytes(Source)), @"/Type\s*/Page(?![A-Za-z])").Count;
            }
            catch (IOException)
            {
                // unreadable (e.g. still being written): shown as 0 pages
            }
            page = pageCount > 0 ? 1 : 0;
            Update();
        }

        void Update()
        {
            title.Text = string.IsNullOrEmpty(Source) ? "(no document)" : Path.GetFileName(Source);
            // Fit to width and the layout toggle change only this status text in this stub, while
            // the library's toolbar items change how the pages are laid out.
            status.Text = string.IsNullOrEmpty(Source) ? ""
                : !File.Exists(Source) ? "file not found"
                : $"page {page} of {pageCount}, {(singlePage ? "single page" : "continuous")}{(fitToWidth ? ", fit to width" : "")}";
        }
    }

    /// <summary>A row of toolbar items (Items) acting on PdfViewer.</summary>
    [ContentProperty(nameof(Items))]
    public class RadPdfViewerToolbar : ContentView
    {
        public static readonly BindableProperty PdfViewerProperty = BindableProperty.Create(nameof(PdfViewer), typeof(RadPdfViewer), typeof(RadPdfViewerToolbar), null);

        readonly StackLayout bar = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 4 };

        public RadPdfViewerToolbar() => Content = bar;

        public RadPdfViewer PdfViewer { get => (RadPdfViewer)GetValue(PdfViewerProperty); set => SetValue(PdfViewerProperty, value); }

        /// <summary>The toolbar items, shown in order.</summary>
        public IList<View> Items => bar.Children;

        internal static RadPdfViewer ViewerOf(Element item)
        {
            for (var element = item?.Parent; element != null; element = element.Parent)
                if (element is RadPdfViewerToolbar toolbar)
                    return toolbar.PdfViewer;
            return null;
        }
    }

    public class NavigateToNextPageToolbarItem : Button
    {
        public NavigateToNextPageToolbarItem()
        {
            Text = "Next";
            Clicked += (s, e) => RadPdfViewerToolbar.ViewerOf(this)?.NextPage();
        }
    }

    public class NavigateToPreviousPageToolbarItem : Button
    {
        public NavigateToPreviousPageToolbarItem()
        {
            Text = "Previous";
            Clicked += (s, e) => RadPdfViewerToolbar.ViewerOf(this)?.PreviousPage();
        }
    }

    /// <summary>A page number box: entering a number goes to that page.</summary>
    public class NavigateToPageToolbarItem : Entry
    {
        public NavigateToPageToolbarItem()
        {
            Placeholder = "Page";
            Keyboard = Keyboard.Numeric;
            WidthRequest = 60;
            Completed += (s, e) =>
            {
                if (int.TryParse(Text, out var number))
                    RadPdfViewerToolbar.ViewerOf(this)?.GoToPage(number);
            };
        }
    }

    public class FitToWidthToolbarItem : Button
    {
        public FitToWidthToolbarItem()
        {
            Text = "Fit width";
            Clicked += (s, e) => RadPdfViewerToolbar.ViewerOf(this)?.FitToWidth();
        }
    }

    public class ToggleLayoutModeToolbarItem : Button
    {
        public ToggleLayoutModeToolbarItem()
        {
            Text = "Layout";
            Clicked += (s, e) => RadPdfViewerToolbar.ViewerOf(this)?.ToggleLayoutMode();
        }
    }
}
