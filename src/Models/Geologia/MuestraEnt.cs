/*
 * Maps one sample row of the SQLite table Muestra and also serves as a bindable screen item, since
 * it derives from BaseViewModel. Most fields are nullable ids and measurements, so absent values
 * are stored as null. The lower block adds send status and display text used by lists. Only
 * SendColor goes through SetProperty; every other property is a plain auto-property, so changing
 * it notifies nothing from this class.
 */
using DrameVia.ViewModels.Base;
using SQLite;
using System;
using Telerik.XamarinForms.DataGrid;

namespace DrameVia.Models.Geologia
{
    [Table("Muestra")]
    public class MuestraEnt : BaseViewModel
    {   
        /// <summary>
        /// Nothing in this class assigns the key, so callers must set it before an insert.
        /// </summary>
        [PrimaryKey]
        public Guid? iIdMuestra { get; set; }
        public Guid? iIdProyecto { get; set; }
        public Guid? iIdProspecto { get; set; }
        public Guid? iIdNivel { get; set; }
        public Guid? iIdLabor { get; set; }
        public Guid? iIdCorte { get; set; }
        public Guid? iIdDatum { get; set; }
        public long? iIdTipoTarjeta { get; set; }
        public Guid? iIdTipoMuestreo { get; set; }
        public Guid? iIdMetodoMuestreo { get; set; }
        public Guid? iIdMaterialMuestreo { get; set; }
        public Guid? iIdDespacho { get; set; }
        public long? iIdOrigenMuestreo { get; set; }
        public long? iIdCajaVeta { get; set; }
        public long? iIdDestino { get; set; }
        public long? iIdTipoMuestra { get; set; }
        public Guid? iIdSondaje { get; set; }
        public Guid? iIdCanal { get; set; }
        public long? iIdBlasthole { get; set; }
        public string vMuestra { get; set; }
        /// <summary>
        /// fDesde and fHasta are independent nullable doubles. No check here keeps fDesde at or
        /// below fHasta, and fPotencia is stored on its own rather than computed from them.
        /// </summary>
        public double? fDesde { get; set; }
        public double? fHasta { get; set; }
        public double? fPotencia { get; set; }
        public double? fDesdeMuestrero { get; set; }
        public double? fHastaMuestreo { get; set; }
        /// <summary>
        /// The three coordinates are independent nullable doubles, and no conversion or range check
        /// happens here.
        /// </summary>
        public double? fEsteUtm { get; set; }
        public double? fNorteUtm { get; set; }
        public double? fCotaUtm { get; set; }
        public double? fGravedaEspecifica { get; set; }
        public DateTime? dFechaMuestreo { get; set; }
        public double? fAnchoRoca { get; set; }
        public double? fLargoRoca { get; set; }
        public double? fAnchoSuelo { get; set; }
        public double? fLargoSuelo { get; set; }
        public double? fProfundidadSuelo { get; set; }
        public double? fAzimuthPendienteSuelo { get; set; }
        public double? fInclinacionPendienteSuelo { get; set; }
        /// <summary>
        /// The five soil percentages are stored as given. Nothing here makes them add up to 100 or
        /// keeps each one within 0 to 100.
        /// </summary>
        public double? fPorcentajeGravaSuelo { get; set; }
        public double? fPorcentajeArenaSuelo { get; set; }
        public double? fPorcentajeArenaFinaSuelo { get; set; }
        public double? fPorcentajeArcillaSuelo { get; set; }
        public double? fPorcentajeOrganicoSuelo { get; set; }
        public double? fPH { get; set; }
        public long? iIdHumedoSeco { get; set; }
        public Guid? iIdTamiz { get; set; }
        public Guid? iIdTipoSuperficie { get; set; }
        public Guid? iIdHorizonte { get; set; }
        public double? fProfundidadSedimento { get; set; }
        public double? fAnchoSedimento { get; set; }
        public double? fLongitudMuestreoSedimento { get; set; }
        public long? iIdFlujo { get; set; }
        public double? fAzimuthFlujoSedimento { get; set; }
        public double? fInclinacionPendienteSedimento { get; set; }
        public double? fPuntosAuSedimento { get; set; }
        public long? iIdFeO3 { get; set; }
        public long? iIdMnO3 { get; set; }
        public long? iIdAlO3 { get; set; }
        public long? iIdPresenciaMaterialOrganico { get; set; }
        public string vObservacion { get; set; }
        public string vError { get; set; }
        public string vComentarioVersion { get; set; }
        /// <summary>
        /// This is a non-nullable double, so it reads 0 on a new object until a caller sets it.
        /// </summary>
        public double fVersion { get; set; }
        public bool bExportado { get; set; }
        public bool bActivo { get; set; }
        public string vUsuarioCreacion { get; set; }
        /// <summary>
        /// This is non-nullable, so an unset creation date is DateTime.MinValue rather than null,
        /// whereas dFechaModificacion can be null.
        /// </summary>
        public DateTime dFechaCreacion { get; set; }
        public string vUsuarioModificacion { get; set; }
        public DateTime? dFechaModificacion { get; set; }
        public long iIdSede { get; set; }

        /// <summary>
        /// Send and SendMessage are public get/set properties without [Ignore], so sqlite-net maps
        /// them to columns of Muestra along with the stored fields.
        /// </summary>
        public bool Send { get; set; }
        public string SendMessage { get; set; }


        //Datos para pantalla crear muestra
        public string vNameProject { get; set; }
        public string vNameProspecto { get; set; }
        public string nameVeta { get; set; }
        public bool Status { get; set; }
        /// <summary>
        /// This is a plain int with no values defined in this class; SondajeEnt declares a named
        /// value for its own SendTask.
        /// </summary>
        public int SendTask { get; set; }

        /// <summary>
        /// This is the backing field for SendColor, the only property here whose setter goes
        /// through SetProperty.
        /// </summary>
        private int sendColor;
        public int SendColor
        {
            get => sendColor;
            set => SetProperty(ref sendColor, value);
        }
        public string Datos { get; set; }


        /// <summary>
        /// This property is read-only, so sqlite-net does not map it. It formats dFechaCreacion on
        /// every read with the shared FormatoFecha2 pattern, and it yields text even when the date
        /// is still DateTime.MinValue.
        /// </summary>
        public string txtFechaCreacion => dFechaCreacion.ToString(Helpers.Idiomas.FormatoFecha2);
    }
}
