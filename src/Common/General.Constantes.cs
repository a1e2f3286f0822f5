namespace DrameVia.Common
{
    public partial class General
    {
        public General()
        {
        }

        /// <summary>
        /// Nested holder of fixed parameter ids. The fields are static readonly rather than const,
        /// so other assemblies read the values when the program runs instead of copying them in at
        /// compile time.
        /// </summary>
        public class Constantes
        {
            public Constantes()
            {
            }

            /// <summary>
            /// Single-character comma used as a separator.
            /// </summary>
            public static readonly char ComaSeparatorC = ',';

            /// <summary>
            /// Tipo Interno.
            /// </summary>
            public static readonly int TipoLabInterno = 57;

            /// <summary>
            /// Parámetro para Enviar Resultado.
            /// </summary>
            public static readonly int EnviarResultado = 70;

            /// <summary>
            /// Parámetro para Acceso Web.
            /// </summary>
            public static readonly int AccesoWeb = 72;

            /// <summary>
            /// Parámetro para Enviar factura.
            /// </summary>
            public static readonly int EnviarFactura = 71;

            /// <summary>
            /// Parámetro para Inicio de sesión de usuario Salida de Municipios.
            /// </summary>
            public static readonly long TipoInicioSesionSalida = 251;

            /// <summary>
            /// The entry counterpart of TipoInicioSesionSalida.
            /// </summary>
            public static readonly long TipoInicioSesionEntrada = 252;

        }
    }
}
