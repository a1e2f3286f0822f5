/*
 * Serves a Telerik data grid's load-on-demand requests by appending the next batch of up to ten
 * rows from a view model's full list to the list the grid shows. It checks the grid owner's
 * binding context against five view model types in a fixed order. The first one whose full list is
 * non-null receives the batch. Each pair of lists is expected to be ordered the same, with the
 * shown list a prefix of the full one, because copying resumes at the shown list's count. The
 * loading indicator is shown before the work and hidden after it.
 */
using DrameVia.ViewModels.Administracion;
using System;
using Telerik.XamarinForms.DataGrid;
using Telerik.XamarinForms.DataGrid.Commands;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace DrameVia.Controls
{
    public class CustomLoadMoreDataCommand : DataGridCommand
    {
        public CustomLoadMoreDataCommand()
        {
            // Registering under the LoadMoreData id makes the grid route its load-more requests to
            // this command instead of its built-in handling.
            this.Id = (DataGridCommandId)DataGridCommandId.LoadMoreData;
        }

        public override bool CanExecute(object parameter)
        {
            return true;
        }

        public override async void Execute(object parameter)
        {
            if (parameter != null)
            {
                // The grid passes the load-on-demand context here; a null parameter skips
                // everything, including the indicator.
                var loadMoreContext = parameter as LoadOnDemandContext;
                loadMoreContext.ShowLoadOnDemandLoadingIndicator();

                // This delay is just to test the indicator and demostrate the Load On Demand feature is fast
                await Task.Delay(500);

                // Each branch tests the binding context and its full list together. A view model
                // of the expected type with a null full list falls through to the next check,
                // which then fails its own cast.
                var viewModel = this.Owner.BindingContext as ITAdmSesionUsuarioSearchViewModel;
                if (viewModel!= null && viewModel.ListSistemaUsuarioSesion != null)
                {
                    int i = 0;
                    // Copying starts at the shown list's count and stops after ten items or at the
                    // end of the full list. With 25 items in the full list and 20 shown, j runs
                    // from 20 to 24, adds five items, and ends before i reaches 10. With none
                    // shown, items 0 through 9 are added.
                    for (int j = viewModel.ListSistemaUsuarioSesionOnDemand.Count; j < viewModel.ListSistemaUsuarioSesion.Count; j++)
                    {
                        i++;
                        viewModel.ListSistemaUsuarioSesionOnDemand.Add(viewModel.ListSistemaUsuarioSesion[j]);
                        if (i == 10)
                            break;
                    }
                }
                else
                {
                    // Same batching for the security user list, tried only when the session view
                    // model did not match.
                    var viewModelListadoUsuarios = this.Owner.BindingContext as ITAdmListadoUsuariosSearchViewModel;
                    if (viewModelListadoUsuarios != null && viewModelListadoUsuarios.ListaSistemaUsuarioSeguridad != null)
                    {
                        int i = 0;
                        for (int j = viewModelListadoUsuarios.ListSistemaUsuarioSeguridadOnDemand.Count; j < viewModelListadoUsuarios.ListaSistemaUsuarioSeguridad.Count; j++)
                        {
                            i++;
                            viewModelListadoUsuarios.ListSistemaUsuarioSeguridadOnDemand.Add(viewModelListadoUsuarios.ListaSistemaUsuarioSeguridad[j]);
                            if (i == 10)
                                break;
                        }

                    }
                    else
                    {
                        // Same batching for overlaps.
                        var viewModelOverlaps= this.Owner.BindingContext as ITAdmOverlapSearchViewModel;
                        if (viewModelOverlaps != null && viewModelOverlaps.ListaOverlaps != null)
                        {
                            int i = 0;
                            for (int j = viewModelOverlaps.ListaOverlapsOnDemand.Count; j < viewModelOverlaps.ListaOverlaps.Count; j++)
                            {
                                i++;
                                viewModelOverlaps.ListaOverlapsOnDemand.Add(viewModelOverlaps.ListaOverlaps[j]);
                                if (i == 10)
                                    break;
                            }
                        }
                        else
                        {
                            // Same batching for the server status list.
                            var viewModelPagina = this.Owner.BindingContext as ITAdmListEstadoServidoresViewModel;
                            if (viewModelPagina != null && viewModelPagina.ListaEstadoServidor != null)
                            {
                                int i = 0;
                                for (int j = viewModelPagina.ListaEstadoServidorOndemand.Count; j < viewModelPagina.ListaEstadoServidor.Count; j++)
                                {
                                    i++;
                                    viewModelPagina.ListaEstadoServidorOndemand.Add(viewModelPagina.ListaEstadoServidor[j]);
                                    if (i == 10)
                                        break;
                                }
                            }
                            else
                            {
                                // Same batching for script results. If no view model matches,
                                // nothing is added.
                                var viewModelScript = this.Owner.BindingContext as ITAdmEjecutarScriptViewModel;
                                if (viewModelScript != null && viewModelScript.ListaResultado != null)
                                {
                                    int i = 0;
                                    for (int j = viewModelScript.ListaResultadoOndemand.Count; j < viewModelScript.ListaResultado.Count; j++)
                                    {
                                        i++;
                                        viewModelScript.ListaResultadoOndemand.Add(viewModelScript.ListaResultado[j]);
                                        if (i == 10)
                                            break;
                                    }
                                }

                            }
                        }
                    }
                    
                }
    
                // This runs whichever branch ran or none did, so the indicator never stays visible
                // after a non-null request.
                loadMoreContext.HideLoadOnDemandLoadingIndicator();
            }
        }

    }
}
