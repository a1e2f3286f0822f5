/*
 * Picks the template from the global language setting alone, ignoring the item, so every item in a
 * view gets the same template.
 */
using DrameVia.Common;
using System;
using Xamarin.Forms;

namespace DrameVia.Controls
{
    public class LanguageDataTemplateSelector : DataTemplateSelector
    {
        public DataTemplate LocalTemplate { get; set; }
        public DataTemplate Idioma1Template { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // The comparison is case-insensitive via ToUpper: "es" or "ES" selects LocalTemplate,
            // and any other code selects Idioma1Template.
            if (Variables.currentLanguageAv.ToUpper().Equals("ES"))
                return LocalTemplate;
            return Idioma1Template;
        }

    }
}
