/*
 * Flat, unmapped row for a drill-hole log sheet. It joins header data (hole name, depth, collar
 * coordinates, start date, azimuth, dip, geologist, datum), characteristic data and per-interval
 * logging labels into one object. It has no table attribute and no key. Only Desde and Hasta are
 * non-nullable numbers, and every other number and date may be null.
 */
using System;

namespace DrameVia.Models
{
    public class SondajeHojaLogueoEnt
    {
        /// <summary>
        /// Desde and Hasta are zero when not filled, unlike the nullable header values below.
        /// </summary>
        public double Desde { get; set; }
        public double Hasta { get; set; }
        public string vSondaje { get; set; }
        public double? fProfundidad { get; set; }
        public double? fEste { get; set; }
        public double? fNorte { get; set; }
        public double? fCota { get; set; }
        public DateTime? dFechaInicio { get; set; }
        public string Objetivo { get; set; }
        public double? Azimuth { get; set; }
        public double? Dip { get; set; }
        public string Geologo { get; set; }
        public string Datum { get; set; }
        public string TipoCaracteristica { get; set; }
        public string Diametro { get; set; }
        /// <summary>
        /// Each of these fields carries one label per logging category, and the Desc and Abrev
        /// pairs below hold the description and abbreviation for the same categories.
        /// </summary>
        public string Tipo { get; set; }
        public string SubTipo { get; set; }
        public string Composicion { get; set; }
        public string Forma { get; set; }
        public string Textura { get; set; }
        public string Alteracion { get; set; }
        public string Intensidad { get; set; }
        public string Estilo { get; set; }
        public string Mineral { get; set; }
        public string EstiloMineral { get; set; }
        /// <summary>
        /// Zona_x0020_Min keeps its name exactly as written, so any code that binds by property
        /// name must use it as is.
        /// </summary>
        public string Zona_x0020_Min { get; set; }
        public string Estructura { get; set; }
        public double? fAnguloReferencial { get; set; }
        /// <summary>
        /// AbrevLitologia's description partner is DescLitologia near the end of the class, while
        /// Descripcion is a separate field.
        /// </summary>
        public string AbrevLitologia { get; set; }
        public string DescSubtipoLitologia { get; set; }
        public string AbrevSubtipo { get; set; }
        public string DescComposicion { get; set; }
        public string AbrevComposicion { get; set; }
        public string DescForma { get; set; }
        public string AbrevForma { get; set; }
        public string DescTextura { get; set; }
        public string AbrevTextura { get; set; }
        public string DescAlteracion { get; set; }
        public string AbrevAlteracion { get; set; }
        public string DescIntensidad { get; set; }
        public string AbrevIntensidad { get; set; }
        public string DescEstilo { get; set; }
        public string AbrevEstilo { get; set; }
        public string DescMineral { get; set; }
        public string AbrevMineral { get; set; }
        public string DescEstiloMineral { get; set; }
        public string AbrevEstiloMineral { get; set; }
        public string DescZonaMineral { get; set; }
        public string AbrevZonaMineral { get; set; }
        public string DescEstructura { get; set; }
        public string AbrevEstructura { get; set; }
        public string Muestra { get; set; }
        public string DescLitologia { get; set; }        
        public string Descripcion { get; set; }        
    }
}
