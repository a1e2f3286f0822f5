/*
 * Holds the web API addresses as public static strings. Each one is the base address from
 * AppSettings.ApiBaseUrl followed by a relative path and query. Templates with {0}, {1} and so on
 * are filled by string.Format by position, so arguments must follow that field's placeholder
 * order, not the order of the query names. Entries without placeholders, such as the Validate and
 * Send pairs, are used as they stand. The base is read once, when the type is first initialized,
 * so later changes to AppSettings.ApiBaseUrl do not reach these addresses.
 */
namespace DrameVia.Utils
{
    /// <summary>
    /// All fields are static and the constructor does nothing, so an instance carries no state and
    /// the addresses are reached through the type name.
    /// </summary>
    public class UrlServices
    {
        public UrlServices()
        {
        }
        //All services
        private static string ipBase = AppSettings.ApiBaseUrl;

        /// <summary>
        /// C# runs static field initializers in textual order, and ipBase is declared above these
        /// fields, so it already holds the base address when each one is concatenated. Moved below
        /// them, it would still be null and each address would be only its relative path. No slash
        /// is added before "api/", so the base must end in one. This entry has every query value
        /// written in and takes no arguments.
        /// </summary>
        public static string uriTest = ipBase + "api/seguridad/user?username=demo_user&password=<password>&idsede=1&abreviatura=ARC&conn1=<conn1>&conn2=<conn2>&appname=APP PELBEFEN";
        /// <summary>
        /// Seven arguments fill the login query as username, password, idsede, abreviatura, conn1,
        /// conn2 and appname, in that order. string.Format does no URL escaping, so a value holding
        /// &amp;, #, = or a space changes the query unless the caller escapes it first.
        /// </summary>
        public static string uriAccessSystem = ipBase + "api/seguridad/user?username={0}&password={1}&idsede={2}&abreviatura={3}&conn1={4}&conn2={5}&appname={6}";

        //Maestras
        public static string uriGetAllMaestras = ipBase + "api/seguridad/Maestras?conn1={0}&conn2={1}";

        //Maestras de sistemas
        public static string uriGetAllMaestrasSistemas = ipBase + "api/seguridad/MaestrasSistemas?conn1={0}&conn2={1}";

        //DataServer
        public static string uriGetAllDataServer = ipBase + "api/seguridad/dataserver?conn1={0}&conn2={1}&idProyecto={2}&dateInit={3}&dateEnd={4}&holeId={5}";
        /// <summary>
        /// Unlike uriGetAllDataServer, this search has no conn2, so each later index shifts down by
        /// one: idProyecto is {1} here but {2} there, and language is added at {5]. Reusing the
        /// other template's argument list would put values under the wrong names.
        /// </summary>
        public static string uriGetAllDataServerSearchSync = ipBase + "api/seguridad/DataServerSearchSync?conn1={0}&idProyecto={1}&dateInit={2}&dateEnd={3}&holeId={4}&language={5}";

        //DataServer Seguridad
        public static string uriGetAllDataServerSeguridad = ipBase + "api/seguridad/GetOpcionByUsuario?conn1={0}&conn2={1}&vUsuario={2}&language={3}";

        //Despachos de muestra (tabla tDespacho)
        public static string uriGetDespachoSearch = ipBase + "api/Despacho/SearchDespacho?conn1={0}&conn2={1}&vDespacho={2}&dateInit={3}&dateEnd={4}&iIdProyecto={5}&vMuestraControl={6}&language={7}";

        //Sondajes
        public static string uriGetSondajeSearch = ipBase + "api/Sondaje/SearchSondaje?conn1={0}&vSondaje={1}&dateInit={2}&dateEnd={3}&vMuestra={4}&language={5}";
        /// <summary>
        /// Same as the sondaje search above with iIdProyecto inserted at {4}, which moves vMuestra
        /// to {5} and language to {6}. Callers switching between the two must reorder their
        /// arguments.
        /// </summary>
        public static string uriGetSondajeSearchProject = ipBase + "api/Sondaje/SearchSondajeProject?conn1={0}&vSondaje={1}&dateInit={2}&dateEnd={3}&iIdProyecto={4}&vMuestra={5}&language={6}";

        //Canales
        public static string uriGetCanalSearch = ipBase + "api/Canal/SearchCanal?conn1={0}&conn2={1}&vCanal={2}&vMuestra={3}&dateInit={4}&dateEnd={5}&language={6}";

        //Tarjetas
        public static string uriGetTarjetaSearch = ipBase + "api/Tarjeta/SearchTarjeta?conn1={0}&conn2={1}&vMuestra={2}&dateInit={3}&dateEnd={4}&iIdProyecto={5}&language={6}";

        //Test Post
        public static string uriTestPost = ipBase + "api/Despacho/SendTest";
        /// <summary>
        /// The POST addresses carry no query and no placeholders, so whatever data goes with them
        /// is not in the address. Validate and Send share the Despacho controller path and differ
        /// only in the action name.
        /// </summary>
        public static string uriPostValidateDespacho = ipBase + "api/Despacho/ValidateDespacho";
        /// <summary>
        /// Used as it stands; passing it through string.Format would return it unchanged, since it
        /// holds no braces.
        /// </summary>
        public static string uriPostSendDespacho = ipBase + "api/Despacho/SendDespacho";

        //Canal
        public static string uriPostValidateCanal = ipBase + "api/Canal/ValidateCanal";
        /// <summary>
        /// Canal follows the same Validate and Send pairing as Despacho, under its own controller
        /// segment.
        /// </summary>
        public static string uriPostSendCanal = ipBase + "api/Canal/SendCanal"; 

        //Sondaje
        public static string uriPostValidateSondaje = ipBase + "api/sondaje/ValidateSondaje";
        /// <summary>
        /// Sondaje pairing, with the controller segment written in lower case exactly as it is
        /// sent.
        /// </summary>
        public static string uriPostSendSondaje = ipBase + "api/sondaje/SendSondaje"; 

        //Tarjeta
        public static string uriPostValidateTarjeta = ipBase + "api/tarjeta/Validatetarjeta";
        /// <summary>
        /// Tarjeta pairing; both addresses are fixed strings with no arguments.
        /// </summary>
        public static string uriPostSendTarjeta = ipBase + "api/tarjeta/SendTarjeta";
        //Lista de sistemas segun el usuario
        public static string uriGetAllSistemaUsuario = ipBase + "api/Seguridad/AllSistemaUsuario?conn1={0}&conn2={1}&language={2}";

        //Tipo de Muestra
        public static string uriGetAllTipoMuestra = ipBase + "api/Administracion/AllTipoMuestra?conn1={0}&conn2={1}&language={2}";
        /// <summary>
        /// Takes only conn1 and conn2, with no language placeholder. string.Format ignores extra
        /// arguments, so passing a language as a third one leaves it out of the query rather than
        /// failing.
        /// </summary>
        public static string uriGetAllSubTipoMuestra = ipBase + "api/Administracion/AllSubTipoMuestra?conn1={0}&conn2={1}";

        //Prospecto
        public static string uriGetAllProspecto = ipBase + "api/General/AllProspecto?conn1={0}&conn2={1}&language={2}";

        //Tipo de Relleno
        public static string uriGetAllTipoRelleno = ipBase + "api/Administracion/AllTipoRelleno?conn1={0}&conn2={1}&iIdSede={2}&language={3}";

        //Estructura
        public static string uriGetAllEstructura = ipBase + "api/Administracion/AllEstructura?conn1={0}&conn2={1}&iIdSede={2}&language={3}";

        //Mineral
        public static string uriGetAllMineral = ipBase + "api/Administracion/AllMineral?conn1={0}&conn2={1}&iIdSede={2}&language={3}";

        //Alteracion
        public static string uriGetAllAlteracion = ipBase + "api/Administracion/AllAlteracion?conn1={0}&conn2={1}&iIdSede={2}&language={3}";

        //Alteracion Intensidad
        public static string uriGetAllAlteracionIntensidad = ipBase + "api/Administracion/AllAlteracionIntensidad?conn1={0}&conn2={1}&iIdSede={2}&language={3}";

        //Textura de Brecha
        public static string uriGetAllTexturaBrecha = ipBase + "api/Administracion/AllTexturaBrecha?conn1={0}&conn2={1}&iIdSede={2}&language={3}";

        //Composicion de Brecha
        public static string uriGetAllComposicionBrecha = ipBase + "api/Administracion/AllComposicionBrecha?conn1={0}&conn2={1}&iIdComposicionBrecha={2}&iIdSede={3}&language={4}";

        //Litología
        public static string uriGetAllLitologia = ipBase + "api/Administracion/AllLitologia?conn1={0}&conn2={1}&iIdSede={2}&language={3}";

        //Zona Mineralizada
        public static string uriGetAllZonaMineralizada = ipBase + "api/Administracion/AllZonaMineralizada?conn1={0}&conn2={1}&iIdZonaMineralizada={2}&iIdSede={3}&language={4}";

        //Mineral Estilo
        public static string uriGetAllMineralEstilo = ipBase + "api/Administracion/AllMineralEstilo?conn1={0}&conn2={1}&iIdSede={2}&language={3}";

        //Alteración Estilo
        public static string uriGetAllAlteracionEstilo = ipBase + "api/Administracion/AllAlteracionEstilo?conn1={0}&conn2={1}&iIdSede={2}&language={3}";

        //Alteración Interpretada
        public static string uriGetAllAlteracionInterpretada = ipBase + "api/Administracion/AllAlteracionInterpretada?conn1={0}&conn2={1}&iIdAlteracionInterpretada={2}&iIdSede={3}&language={4}";

        //Sub Tipo de Litologia
        public static string uriGetAllLitologiaSubTipo = ipBase + "api/Administracion/AllLitologiaSubtipo?conn1={0}&conn2={1}&iIdSede={2}&language={3}";

        //Composicion de Litologia
        public static string uriGetAllLitologiaComposicion = ipBase + "api/Administracion/AllLitologiaComposicionByIdLitologia?conn1={0}&conn2={1}&iIdSede={2}&language={3}";

        //Forma de Litologia
        public static string uriGetAllLitologiaForma = ipBase + "api/Administracion/AllLitologiaForma?conn1={0}&conn2={1}&iIdLitologiaForma={2}&iIdSede={3}&language={4}";

        //Ambiente a Litologia
        public static string uriGetAllLitologiaAmbiente = ipBase + "api/Administracion/AllLitologiaAmbiente?conn1={0}&conn2={1}&iIdLitologiaAmbiente={2}&iIdSede={3}&language={4}";

        //Textura de Litologia
        public static string uriGetAllLitologiaTextura = ipBase + "api/Administracion/AllLitologiaTextura?conn1={0}&conn2={1}&iIdLitologiaTextura={2}&iIdSede={3}&language={4}";

        //Clasificacion de Litología
        public static string uriGetAllLitologiaInterpretada = ipBase + "api/Administracion/AllLitologiaInterpretada?conn1={0}&conn2={1}&iIdLitologiaInterpretada={2}&iIdSede={3}&language={4}";

        //Formación y Grupo
        public static string uriGetAllFormacion = ipBase + "api/Administracion/AllFormacion?conn1={0}&conn2={1}&iIdSede={2}&language={3}";

        //Tamaño de Grano
        public static string uriGetAllTamanoGrano = ipBase + "api/Administracion/AllTamanoGrano?conn1={0}&conn2={1}&iIdTamanoGrano={2}&iIdSede={3}&language={4}";

        //Tipo de Muestreo
        public static string uriGetAllTipoMuestreo = ipBase + "api/Administracion/AllTipoMuestreo?conn1={0}&conn2={1}&iIdTipoTarjeta={2}&iIdSede={3}&language={4}";

        //Método de Muestreo
        public static string uriGetAllMetodoMuestreo = ipBase + "api/Administracion/AllMetodoMuestreoForCanal?conn1={0}&conn2={1}&iIdSede={2}&language={3}";

        //Método de Cálculo
        public static string uriGetAllMetodoCalculo = ipBase + "api/Administracion/AllMetodoCalculo?conn1={0}&conn2={1}&IidSede={2}&language={3}";

        //Nivel
        public static string uriGetAllNivel = ipBase + "api/General/AllNivel?conn1={0}&conn2={1}&language={2}";

        //Corte
        public static string uriGetAllCorte = ipBase + "api/General/AllCorte?conn1={0}&conn2={1}&language={2}";

        //Labor
        public static string uriGetAllLabor = ipBase + "api/General/AllLabor?conn1={0}&conn2={1}&ID={2}&language={3}";

        //Laboratorio 
        public static string uriGetAllLaboratorio = ipBase + "api/Administracion/AllLaboratorio?conn1={0}&conn2={1}&iIdSede={2}&language={3}";

        //Conjunto Análisis
        public static string uriGetAllConjuntoAnalisis = ipBase + "api/Administracion/AllConjuntoAnalisis?conn1={0}&conn2={1}&iIdSede={2}&language={3}";

        //Método de Preparación
        public static string uriGetAllMetodoPreparacion = ipBase + "api/Administracion/AllMetodoPreparacion?conn1={0}&conn2={1}&iIdSede={2}&language={3}";

        //Conjunto Análisis Método (Principal)
        public static string uriGetAllConjuntoAnalisisMetodo = ipBase + "api/Administracion/AllConjuntoAnalisisMetodo?conn1={0}&conn2={1}&language={2}";

        //Método Laboratorio (Secundario)
        public static string uriGetAllMetodoLaboratorio = ipBase + "api/Administracion/AllMetodoLaboratorio?conn1={0}&conn2={1}&iIdMetodoLaboratorio={2}&iIdSede={3}&language={4}";

        //Muestra Control
        public static string uriGetAllMuestraControlByDespacho = ipBase + "api/MuestraControl/MuestraControlByDespacho?conn1={0}&ID={1}&iIdSede={2}&language={3}";

        //Tipos de Superficie
        public static string uriGetAllTiposSuperficie = ipBase + "api/Administracion/AllTipoSuperficie?conn1={0}&conn2={1}&iIdTipoSuperficie={2}&iIdSede={3}&language={4}";

        //Muestra
        public static string uriGetAllMuestraByDespacho = ipBase + "api/Muestra/AllMuestraByDespacho?conn1={0}&iIdDespacho={1}&language={2}";

        //Abertura de Tamiz
        public static string uriGetAllTamiz = ipBase + "api/Administracion/AllTamiz?conn1={0}&conn2={1}&iIdTamiz={2}&iIdSede={3}&language={4}";

        //Horizonte
        public static string uriGetAllHorizonte = ipBase + "api/Administracion/AllHorizonte?conn1={0}&conn2={1}&iIdHorizonte={2}&iIdSede={3}&language={4}";

        //Horizonte Descriptor
        public static string uriGetAllHorizonteDescriptor = ipBase + "api/Administracion/AllHorizonteDescriptor?conn1={0}&conn2={1}&iIdHorizonteDescriptor={2}&iIdSede={3}&language={4}";

        //Tarjeta Alteracion
        public static string uriGetAllTarjetaAlteracion = ipBase + "api/Administracion/AllTarjetaAlteracion?conn1={0}&conn2={1}&iIdTarjeta={2}&iIdSede={3}&language={4}";

        //Tarjeta Litologia
        public static string uriGetAllTarjetaLitologia = ipBase + "api/Administracion/AllTarjetaLitologia?conn1={0}&conn2={1}&iIdTarjeta={2}&iIdSede={3}&language={4}";

        //Tarjeta Litologia Brecha
        public static string uriGetAllTarjetaLitologiaBrecha = ipBase + "api/Administracion/AllTarjetaLitologiaBrecha?conn1={0}&conn2={1}&iIdTarjeta={2}&iIdSede={3}&language={4}";

        //Tarjeta Mineralogia
        public static string uriGetAllTarjetaMineralogia = ipBase + "api/Administracion/AllTarjetaMineralogia?conn1={0}&conn2={1}&iIdTarjeta={2}&iIdSede={3}&language={4}";

        //Tarjeta Estructura
        public static string uriGetAllTarjetaEstructura = ipBase + "api/Administracion/AllTarjetaEstructura?conn1={0}&conn2={1}&iIdTarjeta={2}&iIdSede={3}&language={4}";

        //Tarjeta HorizonteDescriptor
        public static string uriGetAllTarjetaHorizonteDescriptor = ipBase + "api/Administracion/AllTarjetaHorizonteDescriptor?conn1={0}&conn2={1}&iIdTarjeta={2}&iIdSede={3}&language={4}";

        //Proyecto Datum
        public static string uriGetAllProyectoDatum = ipBase + "api/General/AllProyectoDatum?conn1={0}&iIdPais={1}&language={2}";

        //Prefijo de Sondaje
        public static string uriGetAllSistemaPrefijo = ipBase + "api/Administracion/SistemaPrefijo?conn1={0}&iIdSistemaEntidad={1}&language={2}";

        //Datum
        public static string uriGetAllDatum = ipBase + "api/General/AllDatum?conn1={0}&iIdPais={1}&language={2}";

        //Zona
        public static string uriGetAllZonaProyecto = ipBase + "api/zonaproyecto/AllZonaProyecto?conn1={0}&iIdSede={1}&language={2}";

        //Cia Perforadora
        public static string uriGetAllCiaPerforadora = ipBase + "api/Administracion/AllCompaniaPerforadora?conn1={0}&iIdSede={1}&language={2}";

        //Sondaje Collar - attributes
        public static string uriGetSondaje = ipBase + "api/Sondaje/AllSondaje?conn1={0}&ID={1}&language={2}"; //Sondaje
        /// <summary>
        /// The Sondaje attribute entries share conn1={0}, ID={1}, language={2}, so one argument
        /// triple serves all of them except the graphic one below.
        /// </summary>
        public static string uriGetAllSondajeCaracteristica = ipBase + "api/Administracion/AllSondajeCaracteristica?conn1={0}&ID={1}&language={2}"; //Caracteristica
        /// <summary>
        /// tipoLogueo sits at {1}, which pushes ID to {2} and language to {3}. Passing the
        /// three-argument set of its neighbours makes string.Format throw a FormatException,
        /// because index {3} has no argument.
        /// </summary>
        public static string uriGetAllSondajeGraficoLogueo = ipBase + "api/MuestraControl/SondajeGraficoLogueo?conn1={0}&tipoLogueo={1}&ID={2}&language={3}"; //Grafico
        /// <summary>
        /// Collar, survey and logged-interval queries take the same conn1, ID, language triple as
        /// the characteristic query.
        /// </summary>
        public static string uriGetAllSondajeCollar = ipBase + "api/Administracion/AllSondajeCollar?conn1={0}&ID={1}&language={2}"; //Collar
        public static string uriGetAllSondajeSurvey = ipBase + "api/Administracion/AllSondajeSurvey?conn1={0}&ID={1}&language={2}"; //Survey
        /// <summary>
        /// The logged-interval entry keys its results by the same ID as the other Sondaje attribute
        /// queries.
        /// </summary>
        public static string uriGetAllSondajeTramoLogueado = ipBase + "api/Administracion/AllSondajeTramoLogueado?conn1={0}&ID={1}&language={2}"; //Tramo
        /// <summary>
        /// Assay is served by the Muestra controller rather than Administracion, yet it takes the
        /// same three arguments.
        /// </summary>
        public static string uriGetAllSondajeAssay = ipBase + "api/Muestra/SondajeAssay?conn1={0}&ID={1}&language={2}"; //Assay

        //Muestra
        public static string uriGetAllMuestra = ipBase + "api/Muestra/AllMuestra?conn1={0}&vMuestra={1}&language={2}";

        //Muestra Control
        public static string uriGetAllMuestraControl = ipBase + "api/MuestraControl/AllMuestraControl?conn1={0}&vMuestraControl={1}&language={2}";

        //Despacho - Tramo
        public static string uriGetAllDespachoTramo = ipBase + "api/Administracion/AllDespachoTramo?conn1={0}&ID={1}&language={2}";

        //valida si hay muestras que utilizaban el numero de la muestra actual
        public static string uriGetValidateMuestra = ipBase + "api/Muestra/ValidaExistMuestra?conn1={0}&ID={1}&IDSede={2}&language={3}";
        /// <summary>
        /// Six arguments, in the order conn1, iidNroMuestra, vMuestra, vTable, vSondaje, language.
        /// vTable is a plain query value, so the server receives whatever text is formatted into
        /// it.
        /// </summary>
        public static string uriGetValidateMuestraInAllMuestra = ipBase + "api/Muestra/ValidaExistMuestraInAllMuestra?conn1={0}&iidNroMuestra={1}&vMuestra={2}&vTable={3}&vSondaje={4}&language={5}";

        //Muestra
        public static string uriPostSendMuestraControl = ipBase + "api/MuestraControl/addMuestraControl";

        //Porcentaje de Avance
        public static string uriGetPorcentajeLogueo = ipBase + "api/MuestraControl/SondajePorcAvanceLogueo?conn1={0}&ID={1}&language={2}";

        //Litologia logueo
        public static string uriGetLogueoLitologia = ipBase + "api/Administracion/AllLogueoLitologia?conn1={0}&ID={1}&language={2}";
        //Fotos
        public static string uriGetAllSondajeFoto = ipBase + "api/Administracion/AllSondajeFoto?conn1={0}&ID={1}&language={2}";
        //Particiones
        public static string uriGetAllSondajeFotoParticion = ipBase + "api/Administracion/AllSondajeFotoParticion?conn1={0}&ID={1}&IDFoto={2}&language={3}";

        //RQD
        public static string uriGetSondajeRQD = ipBase + "api/Administracion/AllSondajeRQD?conn1={0}&ID={1}&language={2}";
        //Litologia Brecha
        public static string uriGetSondajeLitBrecha = ipBase + "api/Administracion/AllLogueoLitologiaBrecha?conn1={0}&ID={1}&language={2}";
        //Estructura
        public static string uriGetLogueoEstructura = ipBase + "api/Administracion/AllLogueoEstructura?conn1={0}&ID={1}&language={2}";
        //Mineralogia
        public static string uriGetLogueoMineralogia = ipBase + "api/Administracion/AllLogueoMineralogia?conn1={0}&ID={1}&language={2}";
        //Alteracion
        public static string uriGetLogueoAlteracion = ipBase + "api/Administracion/AllLogueoAlteracion?conn1={0}&ID={1}&language={2}";

        //Despacho - Tramo
        public static string uriGetAllDespachoTramoResumen = ipBase + "api/Administracion/AllDespachoTramoResumen?conn1={0}&ID={1}&language={2}";
        //Canal - Survey
        public static string uriGetAllCanalSurvey = ipBase + "api/Administracion/AllCanalSurvey?conn1={0}&ID={1}&language={2}";
        //Canal - Litologia Brecha
        public static string uriGetAllCanalBrecha = ipBase + "api/Administracion/AllCanalLitologiaBrecha?conn1={0}&ID={1}&language={2}";
        //Canal - Assay
        public static string uriGetAllCanalAssay = ipBase + "api/Muestra/CanalAllAssay?conn1={0}&ID={1}&language={2}";
        //Canal - Litologia
        public static string uriGetAllCanalLitologia = ipBase + "api/Administracion/AllCanalLitologia?conn1={0}&ID={1}&language={2}";
        //Canal - Alteracion
        public static string uriGetAllCanalAlteracion = ipBase + "api/Administracion/AllCanalAlteracion?conn1={0}&ID={1}&language={2}";
        //Canal - Mineralogia
        public static string uriGetAllCanalMineralogia = ipBase + "api/Administracion/AllCanalMineralogia?conn1={0}&ID={1}&language={2}";
        //Canal - Estructura
        public static string uriGetAllCanalEstructura = ipBase + "api/Administracion/AllCanalEstructura?conn1={0}&ID={1}&language={2}";
        //SistemaUsuario para la bse PELBEFEN
        public static string uriGetAllSistemaUsuarioPELBEFEN = ipBase + "api/Seguridad/AllSistemaUsuarioPELBEFEN?conn1={0}&vUsuario={1}&vAbreviatura={2}&language={3}";
        /// <summary>
        /// The dates go into dFechaInicio {1} and dFechaFin {2} as text. string.Format renders a
        /// DateTime argument with the current culture, so callers should pass them already
        /// converted to the form the server reads.
        /// </summary>
        public static string uriGetAllSistemaUsuarioSesionSearch = ipBase + "api/Seguridad/SearchSistemaUsuarioSesion?conn1={0}&dFechaInicio={1}&dFechaFin={2}&iTipoSesion={3}&vUsuario={4}&language={5}";
        /// <summary>
        /// Both connections come first, then appname, vAbreviaturaSede and vUsuario, with language
        /// last at {5}.
        /// </summary>
        public static string uriGetAllSistemaUsuarioSeguridadSearchList = ipBase + "api/seguridad/SistemaUsuarioSeguridadSearchList?conn1={0}&conn2={1}&appname={2}&vAbreviaturaSede={3}&vUsuario={4}&language={5}";

        //Obtener la lista de comentarios
        public static string uriGetAllOverlapsSearchList = ipBase + "api/Overlap/GetAllOverlapsSearchList?conn1={0}&vSede={1}&vProyecto={2}&vHoleId={3}&language={4}";

        //Datos de las listas de Assay/Overlap
        public static string uriGetAllProyecto = ipBase + "api/proyecto/AllProyecto?conn1={0}&conn2={1}";

        //Test de conexion
        public static string uriGetTestConnection = ipBase + "api/TestConnection/TestConexionServ?conn1={0}";
        /// <summary>
        /// Only conn2 is filled here, at index {0}, so the single argument becomes the second
        /// connection even though it is the first placeholder.
        /// </summary>
        public static string uriGetTestConnectionSeguridad = ipBase + "api/TestConnection/TestConexionSeguridadServ?conn2={0}";
        /// <summary>
        /// The script text travels in the query at {2}. Because string.Format leaves it unescaped,
        /// characters such as &amp;, = or # in the text would split or cut the query unless the
        /// caller escapes them first.
        /// </summary>
        public static string uriGetEjecutarScript = ipBase + "api/TestConnection/EjecutarScript?conn1={0}&conn2={1}&vScript={2}";
        /// <summary>
        /// vTexto at {2} follows the same escaping rule as the script entry above.
        /// </summary>
        public static string uriGetEjecutarScriptSeguridad = ipBase + "api/seguridad/EjecutarScriptabc?conn1={0}&conn2={1}&vTexto={2}";

        //Espacio en disco
        public static string uriGetEspacioEnDisco = ipBase + "api/EspacioDiscoController/GetEspacioEnDisco?conn1={0}&language={1}";

        //Literal e
        public static string uriGetTamanioTablas = ipBase + "api/TablaSistemaController/GetTamanioTablas?conn1={0}&language={1}";

        //Reporte
        public static string uriGetDatosHojaLogueo = ipBase + "api/Reporte/GetDatosHojaLogueo?conn1={0}&vSondaje={1}&fVersion={2}&vElementos={3}&language={4}";
        /// <summary>
        /// iIdReporte at {1} selects the report whose fields are listed, with language at {2}.
        /// </summary>
        public static string uriGetAllReporteCampo = ipBase + "api/ReporteCampo/GetAllReporteCampo?conn1={0}&iIdReporte={1}&language={2}";
        /// <summary>
        /// No language placeholder here; the preferences are looked up by sede, report and user, in
        /// that order after conn1.
        /// </summary>
        public static string uriGetListPreferenceFiltresByUser = ipBase + "api/ReporteUsuario/GetListPreferenceFiltresByUser?conn1={0}&iIdSede={1}&iIdSistemaReporte={2}&vUsuario={3}";
        /// <summary>
        /// The preferences travel in the query at {4}, so their text must be escaped like any other
        /// value and is limited by the URL length the client and server accept.
        /// </summary>
        public static string uriSavePreferenciaUsuario = ipBase + "api/ReporteUsuario/SavePreferenciaUsuario?conn1={0}&iIdSede={1}&iIdSistemaReporte={2}&vUsuario={3}&vPreferences={4}";

        //Mensajes
        public static string uriGetAllSistemaMensajes = ipBase + "api/Administracion/GetAllSistemaMensajes?conn1={0}&language={1}";

        //Sesion
        public static string uriSaveSistemaSistemaUsuarioSesion = ipBase + "api/Seguridad/SaveSistemaUsuarioSesion?conn1={0}&iIdSede={1}&iIdTipoSesion={2}&vUsuario={3}&vPc={4}&vIp={5}&vVersionAPP={6}&language={7}";


        //Versionamiento
        public static string uriGetAllSondajeVersion = ipBase + "api/Sondaje/GetSondajeVersion?conn1={0}&vIdSondaje={1}&language={2}";
        /// <summary>
        /// Versioned logging queries keep their non-versioned layout and add version at {3}, after
        /// language, so callers append one argument: conn1, ID, language, version.
        /// </summary>
        public static string uriGetLogueoLitologiaVersion = ipBase + "api/Administracion/AllLogueoLitologiaVersion?conn1={0}&ID={1}&language={2}&version={3}";
        /// <summary>
        /// Posts a versioned sondaje; like the other Send addresses it has no placeholders.
        /// </summary>
        public static string uriPostSendSondajeVersion = ipBase + "api/sondaje/SendSondajeVersion";
        /// <summary>
        /// Alteracion version query, taking the same four arguments in the same order as the
        /// litologia one.
        /// </summary>
        public static string uriGetLogueoAlteracionVersion = ipBase + "api/Administracion/AllLogueoAlteracionVersion?conn1={0}&ID={1}&language={2}&version={3}";
        public static string uriGetLogueoMineralogiaVersion = ipBase + "api/Administracion/AllLogueoMineralogiaVersion?conn1={0}&ID={1}&language={2}&version={3}";
        public static string uriGetLogueoEstructuraVersion = ipBase + "api/Administracion/AllLogueoEstructuraVersion?conn1={0}&ID={1}&language={2}&version={3}";
        /// <summary>
        /// The versioned litologia, alteracion, mineralogia, estructura and brecha queries all take
        /// conn1, ID, language and version at {0} to {3}, so one argument set serves each of them.
        /// </summary>
        public static string uriGetSondajeLitBrechaVersion = ipBase + "api/Administracion/AllLogueoLitologiaBrechaVersion?conn1={0}&ID={1}&language={2}&version={3}";

        //Sedes
        public static string uriGetAllSede = ipBase + "api/Sede/GetAllSede?conn1={0}&language={1}";
    }
}
