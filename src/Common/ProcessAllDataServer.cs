/*
 * Wraps the back end's REST endpoints as typed async methods, and prepares or empties local SQLite
 * tables. Each fetch hands a UrlServices format string and its values to GetList, Get or GetText.
 * GetText turns every value into escaped text through Formatear, fills the placeholders by
 * position, sends one GET with a fresh HttpClient and returns the body, which Get deserializes
 * with Json.NET. GetEjecutarScript and GetDatosHojaLogueo also pass the answer through
 * ValidarRespuesta. The local-database methods give a lambda to EnSegundoPlano and return at once,
 * so callers learn neither when the work ends nor whether it failed.
 */
using DrameVia.Models;
using DrameVia.Models.Administracion;
using DrameVia.Models.General;
using DrameVia.Models.Geologia;
using DrameVia.Models.Seguridad;
using DrameVia.Models.Utilitario;
using DrameVia.Services.Sqlite;
using DrameVia.Utils;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace DrameVia.Common
{
    /// <summary>
    /// HTTP client of the REST back end: each method sends a GET to its UrlServices address and
    /// returns the deserialized JSON body. Lists are never null and errors propagate to the caller.
    /// CreateTables and DeleteData* only touch the local SQLite database.
    /// </summary>
    public class ProcessAllDataServer
    {
        /// <summary>
        /// Culture name used as the default by every language parameter. Each method sends it at
        /// the position its placeholder takes in the format. Most methods pass it last, but the
        /// Logueo…Version and SondajeLitBrechaVersion methods pass it before fVersion, so swapping
        /// the two would put the version where the address expects the language.
        /// </summary>
        private const string Idioma = "es-PE";

        #region Seguridad / usuarios / sistema

        /// <summary>Options, actions, organizational values, sites and projects of the user.</summary>
        public Task<DataServerSeguridad> GetAllDataServerSeguridad(SedeEnt sede, string vUsuario, string language = Idioma)
            => Get<DataServerSeguridad>(UrlServices.uriGetAllDataServerSeguridad, sede.vCadena, sede.vCadenaSeguridad, vUsuario, language);

        /// <summary>System users (security database).</summary>
        public Task<List<SistemaUsuarioEnt>> GetAllSistemaUsuario(SedeEnt sede, string language = Idioma)
            => GetList<SistemaUsuarioEnt>(UrlServices.uriGetAllSistemaUsuario, sede.vCadena, sede.vCadenaSeguridad, language);

        /// <summary>Users of the site; a null vUsuario means all.</summary>
        public Task<List<SistemaUsuarioEnt>> GetAllSistemaUsuarioPELBEFEN(SedeEnt sede, string vUsuario, string language = Idioma)
            => GetList<SistemaUsuarioEnt>(UrlServices.uriGetAllSistemaUsuarioPELBEFEN, sede.vCadena, vUsuario, sede.vAbreviatura, language);

        /// <summary>Users with their site and project; a null filter is not applied.</summary>
        public Task<List<SistemaUsuarioSeguridadEnt>> GetAllSistemaUsuarioSeguridadSearchList(SedeEnt sede, string appname, string vAbreviaturaSede, string vUsuario, string language = Idioma)
            => GetList<SistemaUsuarioSeguridadEnt>(UrlServices.uriGetAllSistemaUsuarioSeguridadSearchList, sede.vCadena, sede.vCadenaSeguridad, appname, vAbreviaturaSede, vUsuario, language);

        /// <summary>Sessions between two dates (yyyy-MM-dd); iTipoSesion "0" and a null vUsuario mean all.</summary>
        public Task<List<SistemaUsuarioSesionEnt>> GetAllSistemaUsuarioSesionSearch(SedeEnt sede, string dFechaInicio, string dFechaFin, string iTipoSesion, string vUsuario, string language = Idioma)
            => GetList<SistemaUsuarioSesionEnt>(UrlServices.uriGetAllSistemaUsuarioSesionSearch, sede.vCadena, dFechaInicio, dFechaFin, iTipoSesion, vUsuario, language);

        /// <summary>Records a session entry or exit; the answer is not read.</summary>
        public Task SaveSistemaUsuarioSesion(SedeEnt sede, long iIdTipoSesion, string vUsuario, string vPc, string vIp, string vVersionAPP, string language = Idioma)
            => GetText(UrlServices.uriSaveSistemaSistemaUsuarioSesion, sede.vCadena, sede.iIdSede, iIdTipoSesion, vUsuario, vPc, vIp, vVersionAPP, language);

        /// <summary>System messages.</summary>
        public Task<List<SistemaMensajesEnt>> GetAllSistemaMensajes(SedeEnt sede, string language = Idioma)
            => GetList<SistemaMensajesEnt>(UrlServices.uriGetAllSistemaMensajes, sede.vCadena, language);

        /// <summary>Prefixes (catalogue values) of a system entity.</summary>
        public Task<List<SistemaPrefijoEnt>> GetAllSistemaPrefijo(SedeEnt sede, long iIdSistemaEntidad, string language = Idioma)
            => GetList<SistemaPrefijoEnt>(UrlServices.uriGetAllSistemaPrefijo, sede.vCadena, iIdSistemaEntidad, language);

        /// <summary>Sites.</summary>
        public Task<List<SedeEnt>> GetAllSede(SedeEnt sede, string language = Idioma)
            => GetList<SedeEnt>(UrlServices.uriGetAllSede, sede.vCadena, language);

        /// <summary>Projects.</summary>
        public Task<List<ProyectoEnt>> GetAllProyecto(SedeEnt sede)
            => GetList<ProyectoEnt>(UrlServices.uriGetAllProyecto, sede.vCadena, sede.vCadenaSeguridad);

        /// <summary>Project datums of the site's country.</summary>
        public Task<List<ProyectoDatumEnt>> GetAllProyectoDatum(SedeEnt sede, string language = Idioma)
            => GetList<ProyectoDatumEnt>(UrlServices.uriGetAllProyectoDatum, sede.vCadena, sede.iIdPais, language);

        /// <summary>Datums of the site's country.</summary>
        public Task<List<DatumEnt>> GetAllDatum(SedeEnt sede, string language = Idioma)
            => GetList<DatumEnt>(UrlServices.uriGetAllDatum, sede.vCadena, sede.iIdPais, language);

        /// <summary>Project zones of the site.</summary>
        public Task<List<ZonaProyectoEnt>> GetAllZonaProyecto(SedeEnt sede, string language = Idioma)
            => GetList<ZonaProyectoEnt>(UrlServices.uriGetAllZonaProyecto, sede.vCadena, sede.iIdSede, language);

        /// <summary>Prospects.</summary>
        public Task<List<ProspectoEnt>> GetAllProspecto(SedeEnt sede, string language = Idioma)
            => GetList<ProspectoEnt>(UrlServices.uriGetAllProspecto, sede.vCadena, sede.vCadenaSeguridad, language);

        /// <summary>The user's saved preferences for a report.</summary>
        public Task<List<ReporteUsuarioEnt>> GetListPreferenceFiltresByUser(SedeEnt sede, string iIdSistemaReporte, string vUsuario)
            => GetList<ReporteUsuarioEnt>(UrlServices.uriGetListPreferenceFiltresByUser, sede.vCadena, sede.iIdSede, iIdSistemaReporte, vUsuario);

        /// <summary>Saves the user's preferences (";control,value"); the answer is not read.</summary>
        public Task SavePreferenciaUsuario(SedeEnt sede, string iIdSistemaReporte, string vUsuario, string vPreferences)
            => GetText(UrlServices.uriSavePreferenciaUsuario, sede.vCadena, sede.iIdSede, iIdSistemaReporte, vUsuario, vPreferences);

        /// <summary>Fields of a report.</summary>
        public Task<List<ReporteCampoEnt>> GetAllReporteCampo(SedeEnt sede, string iIdReporte, string language = Idioma)
            => GetList<ReporteCampoEnt>(UrlServices.uriGetAllReporteCampo, sede.vCadena, iIdReporte, language);

        #endregion

        #region Administración TI

        /// <summary>Status of the site database (conn1).</summary>
        public Task<EstadoServidorEnt> GetTestConnection(SedeEnt sede)
            => Get<EstadoServidorEnt>(UrlServices.uriGetTestConnection, sede.vCadena);

        /// <summary>Status of the security database (conn2).</summary>
        public Task<EstadoServidorEnt> GetTestConnectionSeguridad(SedeEnt sede)
            => Get<EstadoServidorEnt>(UrlServices.uriGetTestConnectionSeguridad, sede.vCadenaSeguridad);

        /// <summary>Runs a query; throws the SQL error if the server reports one.</summary>
        public async Task<RespuestaSQLEnt> GetEjecutarScript(SedeEnt sede, string vScript)
            => ValidarRespuesta(await Get<RespuestaSQLEnt>(UrlServices.uriGetEjecutarScript, sede.vCadena, sede.vCadenaSeguridad, vScript));

        /// <summary>Disk space of the database files.</summary>
        public Task<List<EspacioDiscoEnt>> GetEspacioEnDisco(SedeEnt sede, string language = Idioma)
            => GetList<EspacioDiscoEnt>(UrlServices.uriGetEspacioEnDisco, sede.vCadena, language);

        /// <summary>Table sizes.</summary>
        public Task<List<TablaSistemaEnt>> GetTamanioTablas(SedeEnt sede, string language = Idioma)
            => GetList<TablaSistemaEnt>(UrlServices.uriGetTamanioTablas, sede.vCadena, language);

        /// <summary>Overlapping intervals by site, project (null = all) and hole.</summary>
        public Task<List<OverlapEnt>> GetAllOverlapsSearchList(SedeEnt sede, string vSede, string vProyecto, string vHoleId, string language = Idioma)
            => GetList<OverlapEnt>(UrlServices.uriGetAllOverlapsSearchList, sede.vCadena, vSede, vProyecto, vHoleId, language);

        #endregion

        #region Catálogos

        /// <summary>Alterations.</summary>
        public Task<List<AlteracionEnt>> GetAllAlteracion(SedeEnt sede, string language = Idioma)
            => GetList<AlteracionEnt>(UrlServices.uriGetAllAlteracion, sede.vCadena, sede.vCadenaSeguridad, sede.iIdSede, language);

        /// <summary>Alteration styles.</summary>
        public Task<List<AlteracionEstiloEnt>> GetAllAlteracionEstilo(SedeEnt sede, string language = Idioma)
            => GetList<AlteracionEstiloEnt>(UrlServices.uriGetAllAlteracionEstilo, sede.vCadena, sede.vCadenaSeguridad, sede.iIdSede, language);

        /// <summary>Alteration intensities.</summary>
        public Task<List<AlteracionIntensidadEnt>> GetAllAlteracionIntensidad(SedeEnt sede, string language = Idioma)
            => GetList<AlteracionIntensidadEnt>(UrlServices.uriGetAllAlteracionIntensidad, sede.vCadena, sede.vCadenaSeguridad, sede.iIdSede, language);

        /// <summary>Interpreted alterations.</summary>
        public Task<List<AlteracionInterpretadaEnt>> GetAllAlteracionInterpretada(SedeEnt sede, string language = Idioma)
            => GetList<AlteracionInterpretadaEnt>(UrlServices.uriGetAllAlteracionInterpretada, sede.vCadena, sede.vCadenaSeguridad, null, sede.iIdSede, language);

        /// <summary>Drilling companies.</summary>
        public Task<List<CompaniaPerforadoraEnt>> GetAllCiaPerforadora(SedeEnt sede, string language = Idioma)
            => GetList<CompaniaPerforadoraEnt>(UrlServices.uriGetAllCiaPerforadora, sede.vCadena, sede.iIdSede, language);

        /// <summary>Breccia compositions.</summary>
        public Task<List<ComposicionBrechaEnt>> GetAllComposicionBrecha(SedeEnt sede, string language = Idioma)
            => GetList<ComposicionBrechaEnt>(UrlServices.uriGetAllComposicionBrecha, sede.vCadena, sede.vCadenaSeguridad, null, sede.iIdSede, language);

        /// <summary>Analysis sets.</summary>
        public Task<List<ConjuntoAnalisisEnt>> GetAllConjuntoAnalisis(SedeEnt sede, string language = Idioma)
            => GetList<ConjuntoAnalisisEnt>(UrlServices.uriGetAllConjuntoAnalisis, sede.vCadena, sede.vCadenaSeguridad, sede.iIdSede, language);

        /// <summary>Methods per analysis set.</summary>
        public Task<List<ConjuntoAnalisisMetodoEnt>> GetAllConjuntoAnalisisMetodo(SedeEnt sede, string language = Idioma)
            => GetList<ConjuntoAnalisisMetodoEnt>(UrlServices.uriGetAllConjuntoAnalisisMetodo, sede.vCadena, sede.vCadenaSeguridad, language);

        /// <summary>Cuts.</summary>
        public Task<List<CorteEnt>> GetAllCorte(SedeEnt sede, string language = Idioma)
            => GetList<CorteEnt>(UrlServices.uriGetAllCorte, sede.vCadena, sede.vCadenaSeguridad, language);

        /// <summary>Structures.</summary>
        public Task<List<EstructuraEnt>> GetAllEstructura(SedeEnt sede, string language = Idioma)
            => GetList<EstructuraEnt>(UrlServices.uriGetAllEstructura, sede.vCadena, sede.vCadenaSeguridad, sede.iIdSede, language);

        /// <summary>Formations and groups.</summary>
        public Task<List<FormacionEnt>> GetAllFormacion(SedeEnt sede, string language = Idioma)
            => GetList<FormacionEnt>(UrlServices.uriGetAllFormacion, sede.vCadena, sede.vCadenaSeguridad, sede.iIdSede, language);

        /// <summary>Work sites; an empty ID means all.</summary>
        public Task<List<LaborEnt>> GetAllLabor(SedeEnt sede, string ID, string language = Idioma)
            => GetList<LaborEnt>(UrlServices.uriGetAllLabor, sede.vCadena, sede.vCadenaSeguridad, ID, language);

        /// <summary>Laboratories.</summary>
        public Task<List<LaboratorioEnt>> GetAllLaboratorio(SedeEnt sede, string language = Idioma)
            => GetList<LaboratorioEnt>(UrlServices.uriGetAllLaboratorio, sede.vCadena, sede.vCadenaSeguridad, sede.iIdSede, language);

        /// <summary>Lithologies.</summary>
        public Task<List<LitologiaEnt>> GetAllLitologia(SedeEnt sede, string language = Idioma)
            => GetList<LitologiaEnt>(UrlServices.uriGetAllLitologia, sede.vCadena, sede.vCadenaSeguridad, sede.iIdSede, language);

        /// <summary>Lithology environments.</summary>
        public Task<List<LitologiaAmbienteEnt>> GetAllLitologiaAmbiente(SedeEnt sede, string language = Idioma)
            => GetList<LitologiaAmbienteEnt>(UrlServices.uriGetAllLitologiaAmbiente, sede.vCadena, sede.vCadenaSeguridad, null, sede.iIdSede, language);

        /// <summary>Lithology compositions.</summary>
        public Task<List<LitologiaComposicionEnt>> GetAllLitologiaComposicion(SedeEnt sede, string language = Idioma)
            => GetList<LitologiaComposicionEnt>(UrlServices.uriGetAllLitologiaComposicion, sede.vCadena, sede.vCadenaSeguridad, sede.iIdSede, language);

        /// <summary>Lithology forms.</summary>
        public Task<List<LitologiaFormaEnt>> GetAllLitologiaForma(SedeEnt sede, string language = Idioma)
            => GetList<LitologiaFormaEnt>(UrlServices.uriGetAllLitologiaForma, sede.vCadena, sede.vCadenaSeguridad, null, sede.iIdSede, language);

        /// <summary>Interpreted lithologies.</summary>
        public Task<List<LitologiaInterpretadaEnt>> GetAllLitologiaInterpretada(SedeEnt sede, string language = Idioma)
            => GetList<LitologiaInterpretadaEnt>(UrlServices.uriGetAllLitologiaInterpretada, sede.vCadena, sede.vCadenaSeguridad, null, sede.iIdSede, language);

        /// <summary>Lithology subtypes.</summary>
        public Task<List<LitologiaSubtipoEnt>> GetAllLitologiaSubtipo(SedeEnt sede, string language = Idioma)
            => GetList<LitologiaSubtipoEnt>(UrlServices.uriGetAllLitologiaSubTipo, sede.vCadena, sede.vCadenaSeguridad, sede.iIdSede, language);

        /// <summary>Lithology textures.</summary>
        public Task<List<LitologiaTexturaEnt>> GetAllLitologiaTextura(SedeEnt sede, string language = Idioma)
            => GetList<LitologiaTexturaEnt>(UrlServices.uriGetAllLitologiaTextura, sede.vCadena, sede.vCadenaSeguridad, null, sede.iIdSede, language);

        /// <summary>Calculation methods.</summary>
        public Task<List<MetodoCalculoEnt>> GetAllMetodoCalculo(SedeEnt sede, string language = Idioma)
            => GetList<MetodoCalculoEnt>(UrlServices.uriGetAllMetodoCalculo, sede.vCadena, sede.vCadenaSeguridad, sede.iIdSede, language);

        /// <summary>Laboratory methods.</summary>
        public Task<List<MetodoLaboratorioEnt>> GetAllMetodoLaboratorio(SedeEnt sede, string language = Idioma)
            => GetList<MetodoLaboratorioEnt>(UrlServices.uriGetAllMetodoLaboratorio, sede.vCadena, sede.vCadenaSeguridad, null, sede.iIdSede, language);

        /// <summary>Sampling methods (channels).</summary>
        public Task<List<MetodoMuestreoEnt>> GetAllMetodoMuestreo(SedeEnt sede, string language = Idioma)
            => GetList<MetodoMuestreoEnt>(UrlServices.uriGetAllMetodoMuestreo, sede.vCadena, sede.vCadenaSeguridad, sede.iIdSede, language);

        /// <summary>Preparation methods.</summary>
        public Task<List<MetodoPreparacionEnt>> GetAllMetodoPreparacion(SedeEnt sede, string language = Idioma)
            => GetList<MetodoPreparacionEnt>(UrlServices.uriGetAllMetodoPreparacion, sede.vCadena, sede.vCadenaSeguridad, sede.iIdSede, language);

        /// <summary>Minerals.</summary>
        public Task<List<MineralEnt>> GetAllMineral(SedeEnt sede, string language = Idioma)
            => GetList<MineralEnt>(UrlServices.uriGetAllMineral, sede.vCadena, sede.vCadenaSeguridad, sede.iIdSede, language);

        /// <summary>Mineral styles.</summary>
        public Task<List<MineralEstiloEnt>> GetAllMineralEstilo(SedeEnt sede, string language = Idioma)
            => GetList<MineralEstiloEnt>(UrlServices.uriGetAllMineralEstilo, sede.vCadena, sede.vCadenaSeguridad, sede.iIdSede, language);

        /// <summary>Levels.</summary>
        public Task<List<NivelEnt>> GetAllNivel(SedeEnt sede, string language = Idioma)
            => GetList<NivelEnt>(UrlServices.uriGetAllNivel, sede.vCadena, sede.vCadenaSeguridad, language);

        /// <summary>Sample subtypes (QAQC); the address has no language slot.</summary>
        public Task<List<SubTipoMuestraEnt>> GetAllSubTipoMuestra(SedeEnt sede, string language = Idioma)
            => GetList<SubTipoMuestraEnt>(UrlServices.uriGetAllSubTipoMuestra, sede.vCadena, sede.vCadenaSeguridad);

        /// <summary>Grain sizes (the name keeps "Grande", as the callers spell it).</summary>
        public Task<List<TamanoGranoEnt>> GetAllTamanoGrande(SedeEnt sede, string language = Idioma)
            => GetList<TamanoGranoEnt>(UrlServices.uriGetAllTamanoGrano, sede.vCadena, sede.vCadenaSeguridad, null, sede.iIdSede, language);

        /// <summary>Breccia textures.</summary>
        public Task<List<TexturaBrechaEnt>> GetAllTexturaBrecha(SedeEnt sede, string language = Idioma)
            => GetList<TexturaBrechaEnt>(UrlServices.uriGetAllTexturaBrecha, sede.vCadena, sede.vCadenaSeguridad, sede.iIdSede, language);

        /// <summary>Sample types.</summary>
        public Task<List<TipoMuestraEnt>> GetAllTipoMuestra(SedeEnt sede, string language = Idioma)
            => GetList<TipoMuestraEnt>(UrlServices.uriGetAllTipoMuestra, sede.vCadena, sede.vCadenaSeguridad, language);

        /// <summary>Sampling types.</summary>
        public Task<List<TipoMuestreoEnt>> GetAllTipoMuestreo(SedeEnt sede, string language = Idioma)
            => GetList<TipoMuestreoEnt>(UrlServices.uriGetAllTipoMuestreo, sede.vCadena, sede.vCadenaSeguridad, null, sede.iIdSede, language);

        /// <summary>Filling types.</summary>
        public Task<List<TipoRellenoEnt>> GetAllTipoRelleno(SedeEnt sede, string language = Idioma)
            => GetList<TipoRellenoEnt>(UrlServices.uriGetAllTipoRelleno, sede.vCadena, sede.vCadenaSeguridad, sede.iIdSede, language);

        /// <summary>Mineralized zones.</summary>
        public Task<List<ZonaMineralizadaEnt>> GetAllZonaMineralizada(SedeEnt sede, string language = Idioma)
            => GetList<ZonaMineralizadaEnt>(UrlServices.uriGetAllZonaMineralizada, sede.vCadena, sede.vCadenaSeguridad, null, sede.iIdSede, language);

        #endregion

        #region Sondajes

        /// <summary>Hole by its code (vSondaje); an empty list if it does not exist.</summary>
        public Task<List<SondajeEnt>> GetSondaje(SedeEnt sede, string vSondaje, string language = Idioma)
            => GetList<SondajeEnt>(UrlServices.uriGetSondaje, sede.vCadena, vSondaje, language);

        /// <summary>Drill-hole search; a null filter is not applied.</summary>
        public Task<List<SondajeEnt>> GetSondajeSearchProject(SedeEnt sede, string vSondaje, string dateInit, string dateEnd, string iIdProyecto, string vMuestra, string language = Idioma)
            => GetList<SondajeEnt>(UrlServices.uriGetSondajeSearchProject, sede.vCadena, vSondaje, dateInit, dateEnd, iIdProyecto, vMuestra, language);

        /// <summary>Logging versions of the hole.</summary>
        public Task<List<SondajeEnt>> GetAllSondajeVersion(SedeEnt sede, string iIdSondaje, string language = Idioma)
            => GetList<SondajeEnt>(UrlServices.uriGetAllSondajeVersion, sede.vCadena, iIdSondaje, language);

        /// <summary>Collar rows of the hole.</summary>
        public Task<List<SondajeCollarEnt>> GetAllSondajeCollar(SedeEnt sede, string iIdSondaje, string language = Idioma)
            => GetList<SondajeCollarEnt>(UrlServices.uriGetAllSondajeCollar, sede.vCadena, iIdSondaje, language);

        /// <summary>Survey rows of the hole.</summary>
        public Task<List<SondajeSurveyEnt>> GetAllSondajeSurvey(SedeEnt sede, string iIdSondaje, string language = Idioma)
            => GetList<SondajeSurveyEnt>(UrlServices.uriGetAllSondajeSurvey, sede.vCadena, iIdSondaje, language);

        /// <summary>Characteristics of the hole.</summary>
        public Task<List<SondajeCaracteristicaEnt>> GetAllSondajeCaracteristica(SedeEnt sede, string iIdSondaje, string language = Idioma)
            => GetList<SondajeCaracteristicaEnt>(UrlServices.uriGetAllSondajeCaracteristica, sede.vCadena, iIdSondaje, language);

        /// <summary>Logged intervals of the hole.</summary>
        public Task<List<SondajeTramoLogueadoEnt>> GetAllSondajeTramoLogueado(SedeEnt sede, string iIdSondaje, string language = Idioma)
            => GetList<SondajeTramoLogueadoEnt>(UrlServices.uriGetAllSondajeTramoLogueado, sede.vCadena, iIdSondaje, language);

        /// <summary>RQD rows of the hole.</summary>
        public Task<List<SondajeRqdEnt>> GetAllSondajeRQD(SedeEnt sede, string iIdSondaje, string language = Idioma)
            => GetList<SondajeRqdEnt>(UrlServices.uriGetSondajeRQD, sede.vCadena, iIdSondaje, language);

        /// <summary>Photos of the hole.</summary>
        public Task<List<SondajeFotoEnt>> GetAllSondajeFoto(SedeEnt sede, string iIdSondaje, string language = Idioma)
            => GetList<SondajeFotoEnt>(UrlServices.uriGetAllSondajeFoto, sede.vCadena, iIdSondaje, language);

        /// <summary>Photo partitions of the hole; a null iIdFoto means all photos.</summary>
        public Task<List<SondajeFotoParticionEnt>> GetAllSondajeFotoParticion(SedeEnt sede, string iIdSondaje, string iIdFoto, string language = Idioma)
            => GetList<SondajeFotoParticionEnt>(UrlServices.uriGetAllSondajeFotoParticion, sede.vCadena, iIdSondaje, iIdFoto, language);

        /// <summary>Assay samples of the hole.</summary>
        public Task<List<MuestraEnt>> GetAllSondajeAssay(SedeEnt sede, string iIdSondaje, string language = Idioma)
            => GetList<MuestraEnt>(UrlServices.uriGetAllSondajeAssay, sede.vCadena, iIdSondaje, language);

        /// <summary>Chart data; tipoLogueo is "L", "A", "M", "E" or "S".</summary>
        public Task<List<MuestraControlEnt>> GetAllSondajeGraficoLogueo(SedeEnt sede, string tipoLogueo, string iIdSondaje, string language = Idioma)
            => GetList<MuestraControlEnt>(UrlServices.uriGetAllSondajeGraficoLogueo, sede.vCadena, tipoLogueo, iIdSondaje, language);

        /// <summary>Logging progress: rows LIT, ALT, MIN, EST, RQD.</summary>
        public Task<List<MuestraControlEnt>> GetPorcAvanceLogueo(SedeEnt sede, string iIdSondaje, string language = Idioma)
            => GetList<MuestraControlEnt>(UrlServices.uriGetPorcentajeLogueo, sede.vCadena, iIdSondaje, language);

        /// <summary>Lithology logging of one version.</summary>
        public Task<List<LogueoLitologiaEnt>> GetAllLogueoLitologiaVersion(SedeEnt sede, string iIdSondaje, double fVersion, string language = Idioma)
            => GetList<LogueoLitologiaEnt>(UrlServices.uriGetLogueoLitologiaVersion, sede.vCadena, iIdSondaje, language, fVersion);

        /// <summary>Alteration logging of one version.</summary>
        public Task<List<LogueoAlteracionEnt>> GetAllLogueoAlteracionVersion(SedeEnt sede, string iIdSondaje, double fVersion, string language = Idioma)
            => GetList<LogueoAlteracionEnt>(UrlServices.uriGetLogueoAlteracionVersion, sede.vCadena, iIdSondaje, language, fVersion);

        /// <summary>Mineralogy logging of one version.</summary>
        public Task<List<LogueoMineralogiaEnt>> GetAllLogueoMineralogiaVersion(SedeEnt sede, string iIdSondaje, double fVersion, string language = Idioma)
            => GetList<LogueoMineralogiaEnt>(UrlServices.uriGetLogueoMineralogiaVersion, sede.vCadena, iIdSondaje, language, fVersion);

        /// <summary>Structure logging of one version.</summary>
        public Task<List<LogueoEstructuraEnt>> GetAllLogueoEstructuraVersion(SedeEnt sede, string iIdSondaje, double fVersion, string language = Idioma)
            => GetList<LogueoEstructuraEnt>(UrlServices.uriGetLogueoEstructuraVersion, sede.vCadena, iIdSondaje, language, fVersion);

        /// <summary>Breccia lithology logging of one version.</summary>
        public Task<List<LogueoLitologiaBrechaEnt>> GetAllSondajeLitBrechaVersion(SedeEnt sede, string iIdSondaje, double fVersion, string language = Idioma)
            => GetList<LogueoLitologiaBrechaEnt>(UrlServices.uriGetSondajeLitBrechaVersion, sede.vCadena, iIdSondaje, language, fVersion);

        /// <summary>XML rows of the log sheet; throws the SQL error if the server reports one.</summary>
        public async Task<RespuestaSQLEnt> GetDatosHojaLogueo(SedeEnt sede, string vSondaje, string fVersion, string vElementos, string language = Idioma)
            => ValidarRespuesta(await Get<RespuestaSQLEnt>(UrlServices.uriGetDatosHojaLogueo, sede.vCadena, vSondaje, fVersion, vElementos, language));

        #endregion

        #region Canales

        /// <summary>Channel search; a null filter is not applied.</summary>
        public Task<List<CanalEnt>> GetCanalSearch(SedeEnt sede, string vCanal, string vMuestra, string dateInit, string dateEnd, string language = Idioma)
            => GetList<CanalEnt>(UrlServices.uriGetCanalSearch, sede.vCadena, sede.vCadenaSeguridad, vCanal, vMuestra, dateInit, dateEnd, language);

        /// <summary>Survey rows of the channel.</summary>
        public Task<List<CanalSurveyEnt>> GetAllCanalSurvey(SedeEnt sede, string iIdCanal, string language = Idioma)
            => GetList<CanalSurveyEnt>(UrlServices.uriGetAllCanalSurvey, sede.vCadena, iIdCanal, language);

        /// <summary>Lithology rows of the channel.</summary>
        public Task<List<CanalLitologiaEnt>> GetAllCanalLitologia(SedeEnt sede, string iIdCanal, string language = Idioma)
            => GetList<CanalLitologiaEnt>(UrlServices.uriGetAllCanalLitologia, sede.vCadena, iIdCanal, language);

        /// <summary>Breccia lithology rows of the channel.</summary>
        public Task<List<CanalLitologiaBrechaEnt>> GetAllCanalLitologiaBrecha(SedeEnt sede, string iIdCanal, string language = Idioma)
            => GetList<CanalLitologiaBrechaEnt>(UrlServices.uriGetAllCanalBrecha, sede.vCadena, iIdCanal, language);

        /// <summary>Alteration rows of the channel.</summary>
        public Task<List<CanalAlteracionEnt>> GetAllCanalAlteracion(SedeEnt sede, string iIdCanal, string language = Idioma)
            => GetList<CanalAlteracionEnt>(UrlServices.uriGetAllCanalAlteracion, sede.vCadena, iIdCanal, language);

        /// <summary>Mineralogy rows of the channel.</summary>
        public Task<List<CanalMineralogiaEnt>> GetAllCanalMineralogia(SedeEnt sede, string iIdCanal, string language = Idioma)
            => GetList<CanalMineralogiaEnt>(UrlServices.uriGetAllCanalMineralogia, sede.vCadena, iIdCanal, language);

        /// <summary>Structure rows of the channel.</summary>
        public Task<List<CanalEstructuraEnt>> GetAllCanalEstructura(SedeEnt sede, string iIdCanal, string language = Idioma)
            => GetList<CanalEstructuraEnt>(UrlServices.uriGetAllCanalEstructura, sede.vCadena, iIdCanal, language);

        /// <summary>Assay samples of the channel.</summary>
        public Task<List<MuestraEnt>> GetAllCanalAssay(SedeEnt sede, string iIdCanal, string language = Idioma)
            => GetList<MuestraEnt>(UrlServices.uriGetAllCanalAssay, sede.vCadena, iIdCanal, language);

        #endregion

        #region Tarjetas

        /// <summary>Card search; a null filter is not applied.</summary>
        public Task<List<MuestraEnt>> GetTarjetaSearch(SedeEnt sede, string vMuestra, string dateInit, string dateEnd, string iIdProyecto, string language = Idioma)
            => GetList<MuestraEnt>(UrlServices.uriGetTarjetaSearch, sede.vCadena, sede.vCadenaSeguridad, vMuestra, dateInit, dateEnd, iIdProyecto, language);

        /// <summary>Alteration rows of the card.</summary>
        public Task<List<TarjetaAlteracionEnt>> GetAllTarjetaAlteracion(SedeEnt sede, Guid? iIdTarjeta, string language = Idioma)
            => GetList<TarjetaAlteracionEnt>(UrlServices.uriGetAllTarjetaAlteracion, sede.vCadena, sede.vCadenaSeguridad, iIdTarjeta, sede.iIdSede, language);

        /// <summary>Lithology rows of the card.</summary>
        public Task<List<TarjetaLitologiaEnt>> GetAllTarjetaLitologia(SedeEnt sede, Guid? iIdTarjeta, string language = Idioma)
            => GetList<TarjetaLitologiaEnt>(UrlServices.uriGetAllTarjetaLitologia, sede.vCadena, sede.vCadenaSeguridad, iIdTarjeta, sede.iIdSede, language);

        /// <summary>Breccia lithology rows of the card.</summary>
        public Task<List<TarjetaLitologiaBrechaEnt>> GetAllTarjetaLitologiaBrecha(SedeEnt sede, Guid? iIdTarjeta, string language = Idioma)
            => GetList<TarjetaLitologiaBrechaEnt>(UrlServices.uriGetAllTarjetaLitologiaBrecha, sede.vCadena, sede.vCadenaSeguridad, iIdTarjeta, sede.iIdSede, language);

        /// <summary>Mineralogy rows of the card.</summary>
        public Task<List<TarjetaMineralogiaEnt>> GetAllTarjetaMineralogia(SedeEnt sede, Guid? iIdTarjeta, string language = Idioma)
            => GetList<TarjetaMineralogiaEnt>(UrlServices.uriGetAllTarjetaMineralogia, sede.vCadena, sede.vCadenaSeguridad, iIdTarjeta, sede.iIdSede, language);

        /// <summary>Structure rows of the card.</summary>
        public Task<List<TarjetaEstructuraEnt>> GetAllTarjetaEstructura(SedeEnt sede, Guid? iIdTarjeta, string language = Idioma)
            => GetList<TarjetaEstructuraEnt>(UrlServices.uriGetAllTarjetaEstructura, sede.vCadena, sede.vCadenaSeguridad, iIdTarjeta, sede.iIdSede, language);

        /// <summary>Horizon descriptors of the card.</summary>
        public Task<List<TarjetaHorizonteDescriptorEnt>> GetAllTarjetaHorizonteDescriptor(SedeEnt sede, Guid? iIdTarjeta, string language = Idioma)
            => GetList<TarjetaHorizonteDescriptorEnt>(UrlServices.uriGetAllTarjetaHorizonteDescriptor, sede.vCadena, sede.vCadenaSeguridad, iIdTarjeta, sede.iIdSede, language);

        #endregion

        #region Muestras / despachos

        /// <summary>Samples with the code vMuestra.</summary>
        public Task<List<MuestraEnt>> GetAllMuestra(SedeEnt sede, string vMuestra, string language = Idioma)
            => GetList<MuestraEnt>(UrlServices.uriGetAllMuestra, sede.vCadena, vMuestra, language);

        /// <summary>Samples and controls already using the code ID; empty means it does not exist.</summary>
        public Task<List<ValidaMuestraEnt>> GetValidateMuestra(SedeEnt sede, string ID, string language = Idioma)
            => GetList<ValidaMuestraEnt>(UrlServices.uriGetValidateMuestra, sede.vCadena, ID, sede.iIdSede, language);

        /// <summary>Checks a sample in every table (vTable "SampleInDespatch": is it in another dispatch).</summary>
        public Task<List<ValidaMuestraEnt>> GetValidateMuestraInAllMuestra(SedeEnt sede, string iidNroMuestra, string vMuestra, string vTable, string vSondaje, string language = Idioma)
            => GetList<ValidaMuestraEnt>(UrlServices.uriGetValidateMuestraInAllMuestra, sede.vCadena, iidNroMuestra, vMuestra, vTable, vSondaje, language);

        /// <summary>Samples of the dispatch.</summary>
        public Task<List<MuestraEnt>> GetAllMuestraByDespacho(SedeEnt sede, string iIdDespacho, string language = Idioma)
            => GetList<MuestraEnt>(UrlServices.uriGetAllMuestraByDespacho, sede.vCadena, iIdDespacho, language);

        /// <summary>Control samples of the dispatch.</summary>
        public Task<List<MuestraControlEnt>> GetAllMuestraControlByDespacho(SedeEnt sede, string iIdDespacho, string language = Idioma)
            => GetList<MuestraControlEnt>(UrlServices.uriGetAllMuestraControlByDespacho, sede.vCadena, iIdDespacho, sede.iIdSede, language);

        /// <summary>Intervals of the dispatch.</summary>
        public Task<List<DespachoTramoEnt>> GetAllDespachoTramo(SedeEnt sede, string iIdDespacho, string language = Idioma)
            => GetList<DespachoTramoEnt>(UrlServices.uriGetAllDespachoTramo, sede.vCadena, iIdDespacho, language);

        /// <summary>Dispatch summary: count (Cant) per sample type (vAbreviatura).</summary>
        public Task<List<DespachoTramoEnt>> GetAllDespachoTramoResumen(SedeEnt sede, string iIdDespacho, string language = Idioma)
            => GetList<DespachoTramoEnt>(UrlServices.uriGetAllDespachoTramoResumen, sede.vCadena, iIdDespacho, language);

        /// <summary>Dispatch search; a null filter is not applied.</summary>
        public Task<List<DespachoEnt>> GetDespachoSearch(SedeEnt sede, string vDespacho, string dateInit, string dateEnd, string iIdProyecto, string vMuestraControl, string language = Idioma)
            => GetList<DespachoEnt>(UrlServices.uriGetDespachoSearch, sede.vCadena, sede.vCadenaSeguridad, vDespacho, dateInit, dateEnd, iIdProyecto, vMuestraControl, language);

        #endregion

        #region Base local (no server; the callers do not await)

        /// <summary>Creates the missing local field-data tables (the catalogue tables are created by the master download).</summary>
        public void CreateTables()
        {
            // EnSegundoPlano receives a lambda that is not async. It calls CreateDatabaseAsync on
            // thirty fresh service instances one after another and returns a completed task
            // without keeping the tasks those calls return. The calls start in order but none is
            // waited for, and CreateTables returns once the last has started. The catch in
            // EnSegundoPlano only sees exceptions thrown while a call is starting.
            EnSegundoPlano(nameof(CreateTables), () =>
            {
                // Drill-hole tables come first: the hole, then its collar, survey,
                // characteristics, logged intervals, RQD, photos and photo partitions, matching
                // the per-hole fetches of the Sondajes region.
                new SqliteServiceSondajeEnt().CreateDatabaseAsync();
                new SqliteServiceSondajeCollarEnt().CreateDatabaseAsync();
                new SqliteServiceSondajeSurveyEnt().CreateDatabaseAsync();
                new SqliteServiceSondajeCaracteristicaEnt().CreateDatabaseAsync();
                new SqliteServiceSondajeTramoLogueadoEnt().CreateDatabaseAsync();
                new SqliteServiceSondajeRqdEnt().CreateDatabaseAsync();
                new SqliteServiceSondajeFotoEnt().CreateDatabaseAsync();
                new SqliteServiceSondajeFotoParticionEnt().CreateDatabaseAsync();
                // Logging tables for lithology, alteration, mineralogy, structure and breccia
                // lithology, the same five kinds the per-version logging fetches return.
                new SqliteServiceLogueoLitologiaEnt().CreateDatabaseAsync();
                new SqliteServiceLogueoAlteracionEnt().CreateDatabaseAsync();
                new SqliteServiceLogueoMineralogiaEnt().CreateDatabaseAsync();
                new SqliteServiceLogueoEstructuraEnt().CreateDatabaseAsync();
                new SqliteServiceLogueoLitologiaBrechaEnt().CreateDatabaseAsync();
                // The channel table and its six child tables, matching the Canales fetches.
                new SqliteServiceCanalEnt().CreateDatabaseAsync();
                new SqliteServiceCanalSurveyEnt().CreateDatabaseAsync();
                new SqliteServiceCanalLitologiaEnt().CreateDatabaseAsync();
                new SqliteServiceCanalLitologiaBrechaEnt().CreateDatabaseAsync();
                new SqliteServiceCanalAlteracionEnt().CreateDatabaseAsync();
                new SqliteServiceCanalMineralogiaEnt().CreateDatabaseAsync();
                new SqliteServiceCanalEstructuraEnt().CreateDatabaseAsync();
                // MuestraEnt is the entity type returned by the hole-assay, channel-assay and
                // card-search fetches alike; MuestraControlEnt is the type the control-sample
                // fetches return.
                new SqliteServiceMuestraEnt().CreateDatabaseAsync();
                new SqliteServiceMuestraControlEnt().CreateDatabaseAsync();
                // Dispatch header and interval tables; DeleteDataDespacho clears these two
                // together with MuestraControlEnt.
                new SqliteServiceDespachoEnt().CreateDatabaseAsync();
                new SqliteServiceDespachoTramoEnt().CreateDatabaseAsync();
                // Card section tables, one per card fetch in the Tarjetas region; no separate card
                // header table is created here.
                new SqliteServiceTarjetaAlteracionEnt().CreateDatabaseAsync();
                new SqliteServiceTarjetaLitologiaEnt().CreateDatabaseAsync();
                new SqliteServiceTarjetaLitologiaBrechaEnt().CreateDatabaseAsync();
                new SqliteServiceTarjetaMineralogiaEnt().CreateDatabaseAsync();
                new SqliteServiceTarjetaEstructuraEnt().CreateDatabaseAsync();
                new SqliteServiceTarjetaHorizonteDescriptorEnt().CreateDatabaseAsync();
                // A completed task is needed because a lambda that is not async must still match
                // Func<Task>. It reports completion as soon as all the calls above have been
                // started.
                return Task.CompletedTask;
            });
        }

        /// <summary>Empties the local dispatches, their intervals and their control samples.</summary>
        public void DeleteDataDespacho()
        {
            // Clears three tables in the order written, with no await between them.
            // MuestraControlEnt is among the cleared tables, so a dispatch reset also drops the
            // local control samples, while ordinary samples in MuestraEnt stay until
            // DeleteDataMuestras runs.
            EnSegundoPlano(nameof(DeleteDataDespacho), () =>
            {
                new SqliteServiceDespachoEnt().ClearTable();
                new SqliteServiceDespachoTramoEnt().ClearTable();
                new SqliteServiceMuestraControlEnt().ClearTable();
                return Task.CompletedTask;
            });
        }

        /// <summary>Empties the local samples (hole and channel assays, and cards).</summary>
        public void DeleteDataMuestras()
        {
            // Touches only MuestraEnt. The hole, channel and card child tables are handled by
            // DeleteDataSondajes, DeleteDataCanales and DeleteDataTarjetas, so clearing samples
            // alone leaves those rows in place.
            EnSegundoPlano(nameof(DeleteDataMuestras), () =>
            {
                new SqliteServiceMuestraEnt().ClearTable();
                return Task.CompletedTask;
            });
        }

        /// <summary>Deletes the local drill holes with their collar, survey, characteristics, intervals, RQD, photos and logging.</summary>
        public void DeleteDataSondajes()
        {
            // This lambda is async, so EnSegundoPlano awaits the whole loop and catches a failure
            // in any awaited step. The first failure stops every deletion after it, leaving the
            // remaining holes and their rows in place. DeleteDataSondajes itself returns at the
            // first await that is not yet complete.
            EnSegundoPlano(nameof(DeleteDataSondajes), async () =>
            {
                // These five tables are cleared whole before the loop, with no await. The seven
                // child kinds below are instead deleted hole by hole, using each hole's id.
                new SqliteServiceSondajeRqdEnt().ClearTable();
                new SqliteServiceSondajeFotoEnt().ClearTable();
                new SqliteServiceSondajeFotoParticionEnt().ClearTable();
                new SqliteServiceLogueoAlteracionEnt().ClearTable();
                new SqliteServiceLogueoMineralogiaEnt().ClearTable();

                // One service instance serves both the read of every hole and each Remove inside
                // the loop.
                var sondajes = new SqliteServiceSondajeEnt();
                // The holes are read once, before any is removed; each pass then deletes one
                // hole's children and the hole itself. Example: with three local holes the loop
                // runs three times, removing one hole row per pass.
                foreach (SondajeEnt sondaje in await sondajes.GetAll())
                {
                    // A hole with no iIdSondaje has no id to find its children by, so only its own
                    // row is removed. The Remove below sits outside this check and runs for every
                    // hole. Example: of three holes, one without an id, children are deleted for
                    // two and all three hole rows are removed.
                    if (sondaje.iIdSondaje.HasValue)
                    {
                        // Seven child deletions follow, each on a new service instance and each
                        // awaited before the next. For ten holes with ids, that is seventy child
                        // calls plus ten hole removals, all in sequence.
                        Guid iIdSondaje = sondaje.iIdSondaje.Value;
                        // Collar and survey go through DeleteBySondaje, the other five through
                        // RemoveBySondaje; both take the hole's Guid.
                        await new SqliteServiceSondajeCollarEnt().DeleteBySondaje(iIdSondaje);
                        await new SqliteServiceSondajeSurveyEnt().DeleteBySondaje(iIdSondaje);
                        await new SqliteServiceSondajeCaracteristicaEnt().RemoveBySondaje(iIdSondaje);
                        await new SqliteServiceSondajeTramoLogueadoEnt().RemoveBySondaje(iIdSondaje);
                        await new SqliteServiceLogueoLitologiaEnt().RemoveBySondaje(iIdSondaje);
                        await new SqliteServiceLogueoEstructuraEnt().RemoveBySondaje(iIdSondaje);
                        await new SqliteServiceLogueoLitologiaBrechaEnt().RemoveBySondaje(iIdSondaje);
                    }
                    // The hole row goes after its children. If a child deletion throws, this hole
                    // and every later one stay in the table, and the exception reaches
                    // EnSegundoPlano.
                    await sondajes.Remove(sondaje);
                }
            });
        }

        /// <summary>Empties the local channels and their child tables.</summary>
        public void DeleteDataCanales()
        {
            // Seven channel tables are cleared whole, in the order written, with no await between
            // them. Unlike DeleteDataSondajes, no row is read first and nothing is done per
            // channel.
            EnSegundoPlano(nameof(DeleteDataCanales), () =>
            {
                new SqliteServiceCanalEnt().ClearTable();
                new SqliteServiceCanalSurveyEnt().ClearTable();
                new SqliteServiceCanalLitologiaEnt().ClearTable();
                new SqliteServiceCanalLitologiaBrechaEnt().ClearTable();
                new SqliteServiceCanalAlteracionEnt().ClearTable();
                new SqliteServiceCanalMineralogiaEnt().ClearTable();
                new SqliteServiceCanalEstructuraEnt().ClearTable();
                return Task.CompletedTask;
            });
        }

        /// <summary>Deletes the local card sections (the cards themselves are samples: DeleteDataMuestras).</summary>
        public void DeleteDataTarjetas()
        {
            // Async lambda, so EnSegundoPlano waits for each RemoveAll in turn. A failure in one
            // RemoveAll skips the tables after it, and the failure is only logged.
            EnSegundoPlano(nameof(DeleteDataTarjetas), async () =>
            {
                // The horizon descriptor table is cleared whole with one call that is not awaited.
                // The five tables after it are emptied row by row.
                new SqliteServiceTarjetaHorizonteDescriptorEnt().ClearTable();
                // Each RemoveAll reads its whole table and awaits one Remove per row before the
                // next table starts, so the time grows with the number of rows.
                await RemoveAll(new SqliteServiceTarjetaAlteracionEnt());
                await RemoveAll(new SqliteServiceTarjetaLitologiaEnt());
                await RemoveAll(new SqliteServiceTarjetaLitologiaBrechaEnt());
                await RemoveAll(new SqliteServiceTarjetaMineralogiaEnt());
                await RemoveAll(new SqliteServiceTarjetaEstructuraEnt());
            });
        }

        /// <summary>Removes every row of the service's table, one by one.</summary>
        private static async Task RemoveAll<T>(ISqliteService<T> service)
        {
            // The rows are read once, then each is removed and awaited before the next. An empty
            // table gives no iterations. A failing Remove throws out of the loop, leaving that row
            // and every row after it.
            foreach (T item in await service.GetAll())
            {
                await service.Remove(item);
            }
        }

        /// <summary>
        /// Runs the work without the caller waiting. A failure is written to Debug instead of
        /// closing the app, because the callers neither await nor catch.
        /// </summary>
        private static async void EnSegundoPlano(string operacion, Func<Task> trabajo)
        {
            // The try covers both an exception thrown synchronously by trabajo() and a fault of
            // the task it returns, so no exception escapes this async void method to the caller's
            // context.
            try
            {
                // Runs synchronously up to the first await inside trabajo that is not yet
                // complete. A lambda that never awaits, like those in CreateTables or
                // DeleteDataCanales, finishes entirely before the public method returns.
                await trabajo();
            }
            catch (Exception ex)
            {
                // The operation name from nameof prefixes the full exception text. Debug.WriteLine
                // is compiled only into builds that define DEBUG, so in other builds a failure
                // leaves no trace and the caller is never told.
                Debug.WriteLine($"ProcessAllDataServer.{operacion}: {ex}");
            }
        }

        #endregion

        #region HTTP

        /// <summary>
        /// GET to the address built with String.Format, each value escaped (null as empty; numbers,
        /// Guid and dates in invariant form). A non-success status throws HttpRequestException.
        /// </summary>
        private static async Task<string> GetText(string uriFormat, params object[] valores)
        {
            // Every value becomes text through Formatear and is then escaped, so spaces, slashes,
            // question marks or ampersands inside a value cannot change the address's structure.
            // Example: "a b/c" is sent as "a%20b%2Fc". A null becomes an empty string, leaving
            // that placeholder empty.
            object[] escapados = valores.Select(v => (object)Uri.EscapeDataString(Formatear(v))).ToArray();
            // A new HttpClient is made for each request and disposed after the body has been read,
            // so the read happens inside its lifetime.
            using (var client = new HttpClient())
            {
                // String.Format fills {0}, {1} and so on by position. A placeholder index with no
                // matching value throws FormatException and extra values are ignored, so each
                // method's argument order and count must match its UrlServices format. new Uri
                // throws UriFormatException if the result is not an absolute address.
                client.BaseAddress = new Uri(String.Format(uriFormat, escapados));
                // GetAsync is given the same full address. HttpClient's default timeout applies,
                // and a timeout surfaces as a TaskCanceledException that propagates to the caller
                // like the other errors.
                HttpResponseMessage response = await client.GetAsync(client.BaseAddress);
                // Any status outside 200 to 299 throws here before the body is read, so the
                // server's error text is not passed on.
                response.EnsureSuccessStatusCode();
                // The raw body is returned as text. The Save methods ignore it, and Get
                // deserializes it.
                return await response.Content.ReadAsStringAsync();
            }
        }

        /// <summary>GET and JSON deserialization of the body (a "null" or empty body gives null).</summary>
        private static async Task<T> Get<T>(string uriFormat, params object[] valores)
            => JsonConvert.DeserializeObject<T>(await GetText(uriFormat, valores));

        /// <summary>Like Get, but a missing list comes back empty.</summary>
        private static async Task<List<T>> GetList<T>(string uriFormat, params object[] valores)
            => await Get<List<T>>(uriFormat, valores) ?? new List<T>();

        /// <summary>
        /// Turns one argument into its invariant-culture text. The case order matters: double,
        /// float and DateTime are matched before the general IFormattable case, so they get their
        /// own formats instead of the defaults.
        /// </summary>
        private static string Formatear(object valor)
        {
            switch (valor)
            {
                // A Guid? or other nullable without a value boxes to null and lands here, so an
                // unset id such as a missing iIdTarjeta is sent as an empty placeholder.
                case null:
                    return string.Empty;
                // "R" gives round-trip text with a dot as decimal separator, whatever the device
                // culture. Example: a version of 1.1 is sent as "1.1" and 2.0 as "2".
                case double d:
                    return d.ToString("R", CultureInfo.InvariantCulture);
                case float f:
                    return f.ToString("R", CultureInfo.InvariantCulture);
                // Fixed 24-hour pattern without fractions or offset: milliseconds and DateTimeKind
                // are not sent, so two times within the same second produce the same text.
                case DateTime fecha:
                    return fecha.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
                // Covers int, long, decimal, Guid and other IFormattable values. A null format
                // gives each type's general form, so a long 5 is sent as "5" and a Guid as hex
                // digits in hyphenated groups.
                case IFormattable formateable:
                    return formateable.ToString(null, CultureInfo.InvariantCulture);
                // Strings, and types that are not IFormattable such as bool, use ToString. The ??
                // turns an override that returns null into an empty string.
                default:
                    return valor.ToString() ?? string.Empty;
            }
        }

        /// <summary>Turns the SQL error reported by the server into an exception, so the caller's alert shows it.</summary>
        private static RespuestaSQLEnt ValidarRespuesta(RespuestaSQLEnt respuesta)
        {
            // A null answer, from a "null" or empty body, passes through unchanged, and a null or
            // empty message counts as success.
            if (respuesta != null && !string.IsNullOrEmpty(respuesta.vMNensajeError))
            {
                // A plain Exception whose Message is the server's text, with nothing else
                // attached.
                throw new Exception(respuesta.vMNensajeError);
            }
            // Returned unchanged when there is no error text, so the caller reads the rest of the
            // answer as sent.
            return respuesta;
        }

        #endregion
    }
}
