/*
 * Holds the Spanish user-facing texts shared across the app: dialog titles prefixed with the app
 * name, validation templates filled in with string.Format, picker placeholders, and busy and
 * export notices.
 */
namespace DrameVia.Common
{
	public static class Messages
	{
		public static string MsgEliminacion = "PELBEFEN - Eliminación";
		public static string MsgValidacion = "PELBEFEN - Validación";
		public static string MsgRegistro = "PELBEFEN - Registro";
		public static string MsgError = "PELBEFEN - Error";
		public static string MsgSincronizacion = "PELBEFEN - Sincronización";
		
		public static string MsgValidacionTramos = "Cruce de tramos ({0} - {1})";
		/// <summary>
		/// Placeholder {2} comes first in the text, so string.Format needs three arguments: the
		/// component at index 2 and the two range bounds at indexes 0 and 1.
		/// </summary>
		public static string MsgValidacionComponenteTramos = "El Componente {2} ya se encuentra registrado ({0} - {1})";
		public static string MsgTitleSalirRegistro = "PELBEFEN - Validación";
		public static string MsgSalirRegistro = "¿Desea guardar los cambios efectuados antes de cerrar la pantalla?";
		public static string MsgInitPicker = "-- Ninguno --";
		public static string MsgPickerAll = "-- Todos --";

		public static string MsgValidacionRangoPorcentaje = "El porcentaje de {0} es {1}%, debe estar en el rango de 0 a 100%";

		public static string MsgRadPopUpBusyIndicator = "Espere un momento por favor ...";

		public static string MsgExportarOk = "Se exportó el archivo correctamente";
		public static string MsgExportarError = "Ocurrió un error al exportar el archivo";
		

	}
}
