/*
 * Enumerations that pick a panel type, the search field for each kind of record, and what to
 * synchronize.
 */
namespace DrameVia.ViewModels
{
    public enum TypePanel
    {
        LocalServidor,
        ServidorLocal,
        ResumenProceso,

    }

    public enum TypeSearchDespacho
    {
        NDespacho,
        Fecha,
        Proyecto,
        MuestraControl,
        /// <summary>
        /// Despacho equals NDespacho, so both names give the value 0.
        /// </summary>
        Despacho = NDespacho,
    }

    public enum TypeSearchCanales
    {
        Muestra,
        Fecha,
        Canal,
    }

    public enum TypeSearchSondaje
    {
        Muestra,
        Proyecto,
        Fecha,
        Sondaje
    }

    public enum TypeSearchTarjetas
    {
        Muestra,
        Fecha,
        Proyecto,
        /// <summary>
        /// Nro_Tarjeta equals Muestra, so a switch cannot tell them apart.
        /// </summary>
        Nro_Tarjeta = Muestra,
    }
    public enum TypeSynchronization
    {
        Sondajes,
        Canal,
        Tarjetas,
        EnviarMuestra
    }
}
