/*
 * Defines the CanalSurvey table row for sqlite-net, with a Guid key, a canal reference, a long?
 * tipo de survey, a required fProfundidad with optional fAzimuth and fDip, and audit fields. Send
 * and SendMessage are mapped too.
 */
using System;
using DrameVia.Helpers;

using Newtonsoft.Json;
using SQLite;

namespace DrameVia.Models.Geologia
{
    #region Libreria

    [Table("CanalSurvey")]
    public class CanalSurveyEnt
    {
        #region Atributos

        [PrimaryKey]
        public Guid? iIdCanalSurvey { get; set; }
        public Guid? iIdCanal { get; set; }
        public long? iIdTipoSurvey { get; set; }
        /// <summary>
        /// fProfundidad is a non-nullable double, so a row saved without it stores 0.
        /// </summary>
        public double fProfundidad { get; set; }
        public double? fAzimuth { get; set; }
        public double? fDip { get; set; }
        public string vObservacion { get; set; }
        public double fVersion { get; set; }
        public bool bExportado { get; set; }
        public bool bActivo { get; set; }
        public string vUsuarioCreacion { get; set; }
        public DateTime dFechaCreacion { get; set; }
        public string vUsuarioModificacion { get; set; }
        public DateTime? dFechaModificacion { get; set; }
        #endregion

        public bool Send { get; set; }
        public string SendMessage { get; set; }


    }
    #endregion
}
