/*
 * Defines the Canal table row for sqlite-net and, through BaseViewModel, also serves as a bindable
 * item. The stored part holds the key and references to sede, proyecto, prospecto, nivel, labor,
 * corte and other rows. It also holds dimensions, angles, coordinates, and lock and audit fields.
 * The properties after the region hold display names and send status; of these, only SendColor
 * raises change notification, through the base class's SetProperty. txtFechaCreacion formats the
 * creation date with a pattern taken from Idiomas.
 */
using System;
using DrameVia.Helpers;
using SQLite;

namespace DrameVia.Models.Geologia
{
    #region Libreria

    [Table("Canal")]
    public class CanalEnt : ViewModels.Base.BaseViewModel
    {
        #region Atributos
        /// <summary>
        /// Backing field for SendColor; sqlite-net maps properties, not fields, so the value
        /// reaches the database only through the SendColor property.
        /// </summary>
        private int sendColor;
        /// <summary>
        /// No AutoIncrement attribute, so sqlite-net leaves the key as given and the caller must
        /// set it before insert.
        /// </summary>
        [PrimaryKey]
        public Guid? iIdCanal { get; set; }
        public long? iIdSede { get; set; }
        public Guid? iIdProyecto { get; set; }
        public Guid? iIdProspecto { get; set; }
        public Guid? iIdNivel { get; set; }
        public Guid? iIdLabor { get; set; }
        public Guid? iIdCorte { get; set; }
        public Guid? iIdDatum { get; set; }
        public Guid? iIdMetodoCalculo { get; set; }
        public Guid? iIdPuntoAnterior { get; set; }
        public Guid? iIdPuntoPosterior { get; set; }
        public long? iIdOrigenMuestreo { get; set; }
        public string vCanal { get; set; }
        public string vAlias { get; set; }
        public double? fLargoCanal { get; set; }
        public double? fAnchoLabor { get; set; }
        public double? fAnchoVeta { get; set; }
        public double? fAzimuthVeta { get; set; }
        public double? fAnguloVeta { get; set; }
        public double? fAzimuth { get; set; }
        public double? fAnguloVertical { get; set; }
        public double? fEste { get; set; }
        public double? fNorte { get; set; }
        public double? fCota { get; set; }
        public double? fDistanciaPunto { get; set; }
        public double? fDistanciaVertical { get; set; }
        public double? fDistanciaHorizontal { get; set; }
        public double? fAzimuthPunto { get; set; }
        public double? fAnguloPunto { get; set; }
        public bool bBloqueado { get; set; }
        public string vUsuarioBloqueo { get; set; }
        public string vObservacion { get; set; }
        public string vError { get; set; }
        public string vComentarioVersion { get; set; }
        public double fVersion { get; set; }
        public bool bExportado { get; set; }
        public bool bActivo { get; set; }
        public string vUsuarioCreacion { get; set; }
        public DateTime dFechaCreacion { get; set; }
        public string vUsuarioModificacion { get; set; }
        public DateTime? dFechaModificacion { get; set; }
        #endregion

        /// <summary>
        /// These display and status properties have no Ignore attribute, so sqlite-net gives them
        /// columns as well, and saving an entity stores whatever values they hold at that moment.
        /// </summary>
        public string vNameProject { get; set; }
        public string vNameVeta { get; set; }
        public string vNameNivel { get; set; }
        public string vNameLabor { get; set; }
        public string vNameProspecto { get; set; }
        public bool Send { get; set; }
        public string SendMessage { get; set; }
        public int SendTask { get; set; }
        public bool Status { get; set; }
        /// <summary>
        /// Setting SendColor goes through SetProperty with an empty name argument instead of the
        /// property name; the other properties here are plain auto-properties, so a bound view
        /// refreshes only on this one.
        /// </summary>
        public int SendColor { get { return sendColor; } set { SetProperty(ref sendColor, value, ""); } }
        public string Datos { get; set; }
        /// <summary>
        /// Has a getter only, so sqlite-net does not map it and it never reaches the table.
        /// </summary>
        public string txtFechaCreacion
        {
            get
            {
                // dFechaCreacion is non-nullable, so an unset value still formats, as
                // DateTime.MinValue, rather than yielding null.
                return dFechaCreacion.ToString(Idiomas.FormatoFecha2);
            }
        }
    }
    #endregion
}
