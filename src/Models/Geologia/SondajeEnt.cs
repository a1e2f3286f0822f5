/*
 * Maps one drill-hole row of the SQLite table Sondaje and doubles as a bindable list item through
 * BaseViewModel. Stored fields cover location, depths, dates and lock state. The lower blocks hold
 * list status, navigation text, one bDelete flag per data section, and the Tema and Assay
 * switches. SendColor is the single property that notifies through SetProperty, and the nested
 * enum gives a named value for SendTask.
 */
using DrameVia.ViewModels.Base;
using SQLite;
using System;

namespace DrameVia.Models.Geologia
{
    [Table("Sondaje")]
    public class SondajeEnt : BaseViewModel
    {
        [PrimaryKey]
        public Guid? iIdSondaje { get; set; }
        public long? iIdSede { get; set; }
        public Guid? iIdProyecto { get; set; }
        public Guid? iIdProspecto { get; set; }
        public Guid? iIdDatum { get; set; }
        public Guid? iIdCompaniaPerforadora { get; set; }
        public long? iIdOrigenMuestreo { get; set; }
        public long? iIdObjetivo { get; set; }
        public Guid? iIdZonaProyecto { get; set; }
        public string vSondaje { get; set; }
        /// <summary>
        /// The collar position is held as three independent nullable doubles, with no conversion or
        /// range check here.
        /// </summary>
        public double? fEste { get; set; }
        public double? fNorte { get; set; }
        public double? fCota { get; set; }
        /// <summary>
        /// fProfundidad and fProfundidadPlaneada are stored separately, and nothing here compares
        /// the actual depth with the planned one.
        /// </summary>
        public double? fProfundidad { get; set; }
        public double? fProfundidadPlaneada { get; set; }
        public DateTime? dFechaInicio { get; set; }
        public DateTime? dFechaFin { get; set; }
        public bool bOrientado { get; set; }
        /// <summary>
        /// This class does not keep the lock fields consistent: setting bBloqueado does not fill in
        /// vUsuarioBloqueo, dFechaBloqueo or vUsuarioDesBloqueo.
        /// </summary>
        public bool bBloqueado { get; set; }
        public string vUsuarioBloqueo { get; set; }
        public DateTime? dFechaBloqueo { get; set; }
        public string vUsuarioDesBloqueo { get; set; }

        public string vObservacion { get; set; }
        public string vComentarioVersion { get; set; }
        public double fVersion { get; set; }
        public bool bExportado { get; set; }
        public bool bActivo { get; set; }
        public string vUsuarioCreacion { get; set; }
        public DateTime dFechaCreacion { get; set; }
        public string vUsuarioModificacion { get; set; }
        public DateTime? dFechaModificacion { get; set; }
        public bool bProcesado { get; set; }
        public bool bIsActual { get; set; }
        public bool bEsRelogueo { get; set; }
        public string vError { get; set; }

        //Datos para pantalla listado sondaje
        public string vNameProject { get; set; }
        public string vNameProspecto { get; set; }
        public bool Send { get; set; }
        public string SendMessage { get; set; }
        public int SendTask { get; set; }
        public bool Status { get; set; }

        /// <summary>
        /// This is the backing field for SendColor, the only property here that raises a change
        /// through SetProperty.
        /// </summary>
        private int sendColor;
        public int SendColor
        {
            get => sendColor;
            set => SetProperty(ref sendColor, value);
        }
        public string Datos { get; set; }

        // Datos para navegar
        public string PreviusPage { get; set; }

        /// <summary>
        /// Both text forms are read-only, so sqlite-net does not map them. Each reformats
        /// dFechaCreacion on every read, using two different patterns from Helpers.Idiomas.
        /// </summary>
        public string txtFechaCreacion => dFechaCreacion.ToString(Helpers.Idiomas.FormatoFecha2);
        public string txtFechaCreacionHMS => dFechaCreacion.ToString(Helpers.Idiomas.FormatoFechaHms);
        public long iIdEscala { get; set; }
        public double EscalaText { get; set; }
        /// <summary>
        /// Each bDelete flag is an independent bool that starts false, and nothing in this class
        /// sets one from another.
        /// </summary>
        public bool bDeleteCollar { get; set; }
        public bool bDeleteSurvey { get; set; }
        public bool bDeleteCaracteristica { get; set; }
        public bool bDeleteRqd { get; set; }
        public bool bDeleteTramo { get; set; }
        public bool bDeleteLitologia { get; set; }
        public bool bDeleteAlteracion { get; set; }
        public bool bDeleteMineralogia { get; set; }
        public bool bDeleteEstructrua { get; set; }
        public bool bDeleteBrecha { get; set; }
        public bool bDeleteFoto { get; set; }
        public bool bDeleteFotoParticion { get; set; }
        public bool bDeleteAssay { get; set; }
        public int iFlagReload { get; set; }
        public bool TemaL { get; set; }
        public bool TemaA { get; set; }
        public bool TemaM { get; set; }
        public bool TemaE { get; set; }
        public bool TemaB { get; set; }
        public bool TemaR { get; set; }
        public bool TemaF { get; set; }
        public bool Assay { get; set; }

        /// <summary>
        /// SendTask value of a collar save or delete: the hole is posted with its full collar
        /// list (-2).
        /// </summary>
        public enum CollarSendCollar
        {
            /// <summary>
            /// SendTask is an int, so this member has to be cast, as
            /// (int)CollarSendCollar.BySondajeCollar, before it is stored there or compared with
            /// it.
            /// </summary>
            BySondajeCollar = -2,
        }
    }
}
