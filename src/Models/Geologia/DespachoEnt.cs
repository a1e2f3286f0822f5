/*
 * Defines the Despacho table row for sqlite-net and, through BaseViewModel, a bindable list item.
 * Stored fields cover the key, sede, proyecto, laboratorio and method references, codes, transport
 * and counts, audit fields and an xmlDespacho string. Display names and send status follow the
 * region and are mapped as columns too. Unlike CanalEnt, iIdSede is non-nullable and
 * dFechaCreacion is nullable, which changes how txtFechaCreacion behaves when the date is missing.
 */
using System;
using DrameVia.Helpers;

using Newtonsoft.Json;
using SQLite;

namespace DrameVia.Models.Geologia
{
    #region Libreria

    [Table("Despacho")]
    public class DespachoEnt : ViewModels.Base.BaseViewModel
    {
        #region Atributos
        private int sendColor;
        [PrimaryKey]
        public Guid? iIdDespacho { get; set; }
        /// <summary>
        /// A non-nullable long, so a Despacho saved without a sede stores 0 rather than null.
        /// </summary>
        public long iIdSede { get; set; }
        public Guid? iIdProyecto { get; set; }
        public Guid? iIdProspecto { get; set; }
        public Guid? iIdLaboratorio { get; set; }
        public Guid? iIdConjuntoAnalisis { get; set; }
        public long? iIdTipoTarjeta { get; set; }
        public Guid? iIdTipoMuestreo { get; set; }
        public long? iIdPulpaFinoRechazo { get; set; }
        public Guid? iIdMetodoPreparacion { get; set; }
        public string vDespacho { get; set; }
        public string vDescripcion { get; set; }
        public DateTime? dFechaDespacho { get; set; }
        public string vCodigoEnsayoCia { get; set; }
        public string vCodigoPreparacionCia { get; set; }
        public string vTransportista { get; set; }
        public string vLugarEnvio { get; set; }
        /// <summary>
        /// iTotalMuestra, iTotalPaquete, iCantidadMuestra and iCantidadSaco are four independent
        /// nullable counts; nothing here derives one from another.
        /// </summary>
        public int? iTotalMuestra { get; set; }
        public int? iTotalPaquete { get; set; }
        public string vLocacionPulpa { get; set; }
        public string vObservacion { get; set; }
        public bool bExportado { get; set; }
        public bool bActivo { get; set; }
        public string vUsuarioCreacion { get; set; }
        public DateTime? dFechaCreacion { get; set; }
        public string vUsuarioModificacion { get; set; }
        public DateTime? dFechaModificacion { get; set; }
        public int? iCantidadMuestra { get; set; }
        public int? iCantidadSaco { get; set; }
        /// <summary>
        /// xmlDespacho is an ordinary string column; nothing in this class parses or checks its
        /// content.
        /// </summary>
        public string xmlDespacho { get; set; }
        #endregion

        public string vLaboratorio { get; set; }
        public string vDescripcionLaboratory { get; set; }
        public string vNameProject { get; set; }
        public string vMetodoPreparacion { get; set; }
        public string vTipoMuestreoDescrip { get; set; }
        public string vConjuntoAnalisisAbrev { get; set; }

        public string vUserCreated { get; set; }
        public bool Send { get; set; }
        public string SendMessage { get; set; }
        public string SendGlobal { get; set; }


        public bool Status { get; set; }
        public int SendTask { get; set; }
        /// <summary>
        /// Only SendColor raises change notification, through SetProperty on the private sendColor
        /// field, which sqlite-net does not map as a field.
        /// </summary>
        public int SendColor { get { return sendColor; } set { SetProperty(ref sendColor, value, ""); } }
        public string txtFechaCreacion
        {
            get
            {
                // The null-conditional call returns null when dFechaCreacion has no value, so the
                // getter yields no text instead of a formatted default date.
                return dFechaCreacion?.ToString(Idiomas.FormatoFecha2);
            }
        }
    }
    #endregion
}
