/*
 * Builds the cell templates for the synchronization page's grid. Each member is an
 * expression-bodied property, so every read creates a new DataTemplate. The factory inside runs
 * once per created view and builds fresh controls each time. Five templates return a Grid styled
 * from the app resource StatusGridStyle, holding one Label bound to a single property of the row's
 * BindingContext. The description template instead returns a ViewCell with black text.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using DrameVia.Views.Templates;
using Telerik.XamarinForms.DataGrid;
using DrameVia.Controls;

namespace DrameVia.Views
{
    public partial class SynchronizationPage : CommonToolbarPage
    {
        //Creacion del grid
        #region Projects
        private DataTemplate ProjectDataTemplate => new DataTemplate(() =>
        {
            // The style is looked up on every factory run, so a missing StatusGridStyle key fails
            // when a cell is created, not when the page loads.
            Grid grdProjects = new Grid { Style = (Style)Application.Current.Resources["StatusGridStyle"] };
            grdProjects.Margin = new Thickness(2, 2, 2, 2);
            // Touches pass through the grid and its label to whatever lies beneath, so the cell
            // content never handles taps itself.
            grdProjects.InputTransparent = true;
            Label lblProject = new Label();
            // The path resolves against the created view's BindingContext; a name that does not
            // match leaves the label blank instead of throwing.
            lblProject.SetBinding(Label.TextProperty, "vNameProject");
            grdProjects.Children.Add(lblProject);
            return grdProjects;
        });
        #endregion

        #region Prospect
        /// <summary>
        /// Identical to the project template except for the bound property.
        /// </summary>
        private DataTemplate ProspectDataTemplate => new DataTemplate(() =>
        {
            Grid grdProspects = new Grid { Style = (Style)Application.Current.Resources["StatusGridStyle"] };
            grdProspects.Margin = new Thickness(2, 2, 2, 2);
            grdProspects.InputTransparent = true;
            Label lblProspect = new Label();
            lblProspect.SetBinding(Label.TextProperty, "vNameProspecto");
            grdProspects.Children.Add(lblProspect);
            return grdProspects;
        });
        #endregion

        #region User
        /// <summary>
        /// Shows the creating user held in vUsuarioCreacion.
        /// </summary>
        private DataTemplate UserDataTemplate => new DataTemplate(() =>
        {
            Grid grdUser = new Grid { Style = (Style)Application.Current.Resources["StatusGridStyle"] };
            grdUser.Margin = new Thickness(2, 2, 2, 2);
            grdUser.InputTransparent = true;
            Label lblUser = new Label();
            lblUser.SetBinding(Label.TextProperty, "vUsuarioCreacion");
            grdUser.Children.Add(lblUser);
            return grdUser;
        });
        #endregion

        #region Date
        private DataTemplate DateDataTemplate => new DataTemplate(() =>
        {
            Grid grdDate = new Grid { Style = (Style)Application.Current.Resources["StatusGridStyle"] };
            grdDate.Margin = new Thickness(2, 2, 2, 2);
            grdDate.InputTransparent = true;
            Label lblDate = new Label();
            // The label shows the string that txtFechaCreacion supplies; no date formatting
            // happens here.
            lblDate.SetBinding(Label.TextProperty, "txtFechaCreacion");
            grdDate.Children.Add(lblDate);
            return grdDate;
        });
        #endregion

        #region Message Send
        private DataTemplate MessageSendDataTemplate => new DataTemplate(() =>
        {
            Grid grdMessageSend = new Grid { Style = (Style)Application.Current.Resources["StatusGridStyle"] };
            grdMessageSend.Margin = new Thickness(2, 2, 2, 2);
            grdMessageSend.InputTransparent = true;
            Label lblMessageSend = new Label();
            // Shows the SendMessage value of each row.
            lblMessageSend.SetBinding(Label.TextProperty, "SendMessage");
            grdMessageSend.Children.Add(lblMessageSend);
            return grdMessageSend;
        });
        #endregion

        //Agregamos las columnas
        #region Download Name Columns
        private DataTemplate DescriptionDownloadCellTemplate => new DataTemplate(() =>
        {
            Grid grdCell = new Grid();
            // Parsing "*" gives a star length of 1, so the only column takes the full cell width.
            ColumnDefinition DescriptionDownloadColumnDefinition = new ColumnDefinition { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("*") };
            grdCell.ColumnDefinitions.Add(DescriptionDownloadColumnDefinition);
            Label lblCellDescription = new Label { Margin = new Thickness(5), FontSize = 14 };
            lblCellDescription.SetBinding(Label.TextProperty, "vDescripcion");
            // Black is set directly rather than through a style, so the text stays black whatever
            // styles apply.
            lblCellDescription.SetValue(Label.TextColorProperty, Color.Black);
            grdCell.Children.Add(lblCellDescription);
            // Unlike the other templates, this one returns a Cell, so whatever uses it must accept
            // cells rather than plain views.
            var viewCell = new ViewCell { View = grdCell };
            return viewCell;
        });
        #endregion
    }
}
