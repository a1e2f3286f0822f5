/*
 * Holds one logged record in settable properties with no logic of its own; fPuntoMedio is not
 * computed from fDesde and fHasta, so it keeps whatever value is assigned.
 */
using System;

namespace DrameVia.ViewModels.Sondajes
{
    public class Logueo
    {
		public Guid iIdSondaje { get; set; }
		public double fDesde { get; set; }
		public double fHasta { get; set; }
		public double fPuntoMedio { get; set; }
		public DateTime dFechaLogueo { get; set; }
		public string vLitologia { get; set; }
		public string vMuestra { get; set; }
		public string vGeologo { get; set; }
		public string vObservaciones { get; set; }
		public double fVersion { get; set; }
		public string vSubTipo { get; set; }
		public string vComposicion { get; set; }
		/// <summary>
		/// Has no setter and always returns false, as IsEnabledVersion below does.
		/// </summary>
		public bool IsVisibleVersion{get{return false;}}
		public bool IsEnabledVersion{get{return false;}}
	}
}
