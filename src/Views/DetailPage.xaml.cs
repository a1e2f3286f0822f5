/*
 * Shows the current user a set of tappable tiles, each opening its own page. The user's permitted
 * option rows come from a SQLite-backed service, and each option id turns on its tile. The
 * synchronization tile is always shown. Every tap handler is attached whatever the tile's
 * visibility.
 */
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DrameVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DetailPage : TabbedPage
    {
        public DetailPage()
        {
            InitializeComponent();
            // Every tile starts hidden except stack3, the synchronization tile, which has no
            // permission check; the checks below can only turn tiles on.
            stack1.IsVisible = false;
            stack2.IsVisible = false;
            stack3.IsVisible = true;
            stack4.IsVisible = false;
            stack5.IsVisible = false;
            DrameVia.Services.Sqlite.SqliteServiceSistemaUsuarioOpcionesAccionesEnt BLTransacción = new Services.Sqlite.SqliteServiceSistemaUsuarioOpcionesAccionesEnt();
            Models.Seguridad.SistemaUsuarioOpcionesAccionesEnt BEClientes = new Models.Seguridad.SistemaUsuarioOpcionesAccionesEnt();
            // CurrentUsuario must already be set before this page is built, because its vUsuario
            // is read here.
            BEClientes.vUsuario = DrameVia.Common.Variables.CurrentUsuario.vUsuario;            
            var ListaUsuario = BLTransacción.GetByUserA(BEClientes);
            // A null list skips every check, leaving only stack3 visible.
            if (ListaUsuario != null)
            {
                // Each check only asks whether any row has the option id, so duplicate rows change
                // nothing; for example, rows with ids 11 and 14 show stack2 and stack5 only.
                if (ListaUsuario.Where(x => x.iIdOpcion == 17).FirstOrDefault() != null)
                {
                    stack1.IsVisible = true;
                }
                if (ListaUsuario.Where(x => x.iIdOpcion == 11).FirstOrDefault() != null)
                {
                    stack2.IsVisible = true;
                }
                if (ListaUsuario.Where(x => x.iIdOpcion == 12).FirstOrDefault() != null)
                {
                    stack4.IsVisible = true;
                }
                if (ListaUsuario.Where(x => x.iIdOpcion == 14).FirstOrDefault() != null)
                {
                    stack5.IsVisible = true;
                }
            }
            // Each tap pushes a fresh page instance; PushAsync is not awaited, so the handler
            // returns before navigation completes.
            stack1.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    Navigation.PushAsync(new ListSearchEnvioMuestrasPage());
                })
            });
            // The synchronization handler needs no permission, matching stack3 being visible for
            // every user.
            stack3.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    Navigation.PushAsync(new SynchronizationPage());
                })
            });
            // stack5 starts hidden and the cards tile shows only when option 14 is present.
            stack5.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    Navigation.PushAsync(new ListSearchTarjetasPage());
                })
            });
            stack2.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    Navigation.PushAsync(new ListSearchCanalesPage());
                })
            });
            stack4.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {                    
                    Navigation.PushAsync(new ListSearchSondajePage());
                })
            });
        }
    }
}
