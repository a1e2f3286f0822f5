namespace DrameVia.Common
{
    public partial class General
    {
        /// <summary>
        /// Option ids (iIdOpcion) of the forms whose delete and re-log rights are checked; 12 is the
        /// drill hole (EnvioSondajeIDPage calls EditModeMenu(12)).
        /// </summary>
        public enum TipFormulario
        {
            Sondaje = 12,
        }
    }
}
