/*
 * Holds the app's UI text and date patterns in public static fields, which the Idiomas constructor
 * fills in Spanish or English. Creating an instance reads Variables.currentLanguageAv, picks one
 * language and overwrites the same group of fields for the whole app. Code that reads these fields
 * must therefore run after an instance has been built. Building another instance after the
 * language value changes switches every reader at once. Any field the constructor does not assign
 * keeps the static default of null.
 */
using DrameVia.Common;
using System;

namespace DrameVia.Helpers
{
    public partial class Idiomas
    {
        /// <summary>
        /// Instance constructor whose only effect is on the static fields. The new object carries
        /// no state of its own, so callers create it just to apply the current language, and each
        /// call fully replaces the previous language's values for the fields it sets.
        /// </summary>
        public Idiomas()
        {
            // Spanish is the default. A null or empty language value leaves this true, which also
            // keeps ToUpper from being called on null.
            var isSpanish = true;
            if (!string.IsNullOrEmpty(Variables.currentLanguageAv))
            {
                // Only an exact, case-insensitive "ES" keeps Spanish. For example "es" becomes
                // "ES" and matches, while "EN", "es-PE" or a single space all fail the Equals
                // check and select English.
                isSpanish = Variables.currentLanguageAv.ToUpper().Equals("ES");
            }

            // Both branches assign the same list of fields in the same order. A field added to one
            // branch must also be added to the other, or it keeps the old language's text after a
            // switch.
            if (isSpanish)
            {
                //ESPAÑOL
                FormatoFecha = "dd-MM-yyyy";
                // Uses '/' separators where FormatoFecha uses '-'. Each pattern is day-first in
                // Spanish and month-first in English.
                FormatoFecha2 = "dd/MM/yyyy";
                // Same year-month-day pattern in both branches, so text formatted with it does not
                // depend on the chosen UI language and sorts correctly as plain text.
                FormatoFechaEnvio = "yyyy-MM-dd";
                // HH gives a 24-hour clock with seconds and no AM/PM marker, so only the order of
                // day and month differs between the languages.
                FormatoFechaHms = "dd/MM/yyyy HH:mm:ss";
                MsgOk = "Ok";
                // First entries for pickers: one for "nothing selected" and one for "everything".
                // The dashes set them apart from real data items.
                MsgInitPicker = "-- Ninguno --";
                MsgInitPickerAll = "-- Todos --";
                // Grammatical-gender prefixes. In English both become "The", so the choice between
                // them only matters in Spanish.
                TitPrefijoEl = "El";
                TitPrefijoLa = "La";
                lblBienvenido = "Bienvenido a PELBEFEN";
                MsgConfirmaObtenerTablasSistema = "¿Está seguro de obtener las tablas del sistema?";
                MsgCredencialesInvalidas = "Credenciales Invalidas";
                MsgDescargaTablasOk = "Se descargaron tablas de sistema";
                MsgErrorConexionRed = "No esta conectado a ninguna red";
                // Holds a {0} placeholder for string.Format. The English text keeps the same
                // single placeholder, so callers pass exactly one argument in either language.
                MsgErrorPermisoSede = "No tiene permisos para ingresar a la sede {0}";
                MsgIngresarClave = "Debe ingresar contraseña";
                MsgIngresarUsuario = "Debe ingresar usuario";
                MsgIniciarSesion = "Por favor intenta otra vez iniciar sesión";
                MsgNo = "No";
                // Two separate messages for missing system tables: one asks to download data for
                // the chosen site, the other asks for an online login first.
                MsgNoExisteTablasSistema = "No hay tablas de sistema para la sede especificada.Por favor descargue los datos del servidor";
                MsgNoExisteTablasSistema2 = "No se han creado las tablas maestras del sistema, por favor inicie sesión en modo online y obtenga las tablas del sistema";
                MsgSeleccionarIdioma = "Debe seleccionar lenguage";
                MsgSeleccionarSede = "Debe seleccionar sede";
                MsgSi = "Si";
                MsgSincTablasMaestras = "Sincronizando tablas maestras...";
                // Also carries one {0} placeholder in both languages, formatted the same way as
                // MsgErrorPermisoSede.
                MsgTablasMaestrasSinPermisoSede = "No puede obtener tablas maestras por no tener permiso a la sede {0}";
                MsgUsuarioClaveIncorrectos = "Usuario o contraseña incorrectos";
                MsgUsuarioNoExiste = "El usuario no existe";
                TitClave = "Contraseña";
                // In English this and TitConectado both read "Online", while in Spanish they
                // differ ("En línea" versus "Conectado").
                TitEnLinea = "En línea";
                // These three titles share the same product prefix in both languages; only the
                // text after the dash is translated.
                TitPelbefenError = "PELBEFEN - Error";
                TitPelbefenSincronizacion = "PELBEFEN - Sincronización";
                TitPelbefenValidacion = "PELBEFEN - Validación";
                TitIniciarSesion = "Iniciar sesión";
                TitSeleccioneIdioma = "Seleccione Idioma";
                TitSeleccioneSede = "Seleccione sede";
                TitTablasMaestras = "Tablas maestras";
                TitUsuario = "Usuario";
                TitVersion = "Versión";

                // Paired with MsgConfirmaActualizar: a statement followed by a yes/no question.
                TitActualizacionDisponible = "Hay una nueva actualización disponible.";
                MsgConfirmaActualizar = "¿Desea actualizar?";
                TitConectado = "Conectado";
                TitDesconectado = "Desconectado";

                TitManualUsuario = "Manual de usuario";

                TitMenuInicio = "Inicio";
                TitMenuAyuda = "Ayuda";
                TitMenuAcercaDe = "Acerca De";
                TitMenuConfiguracion = "Configuración";
                TitMenuSalir = "Salir";
                TitMenuGuardar = "Guardar";
                TitMenuEliminar = "Eliminar";
                // GPS and IT Admin captions are identical in both branches.
                TitMenuGPS = "GPS";
                TitMenuSondajes = "Sondajes";
                TitMenuEnvioMuestras = "Envío de muestras";
                TitMenuCanales = "Canales";
                TitMenuTarjetas = "Tarjetas";
                TitMenuITAdmin = "IT Admin";
                TitMenuSincronizacion = "Sincronización";


            }
            else
            {
                //INGLES
                FormatoFecha = "MM-dd-yyyy";
                FormatoFecha2 = "MM/dd/yyyy";
                FormatoFechaEnvio = "yyyy-MM-dd";
                FormatoFechaHms = "MM/dd/yyyy HH:mm:ss";
                // MsgOk and MsgNo are the same text in both languages; only MsgSi changes ("Si"
                // versus "Yes").
                MsgOk = "Ok";
                MsgInitPicker = "-- None --";
                MsgInitPickerAll = "-- All --";
                TitPrefijoEl = "The";
                TitPrefijoLa = "The";
                lblBienvenido = "Welcome to PELBEFEN";
                MsgConfirmaObtenerTablasSistema = "Are you sure you get the system tables?";
                MsgCredencialesInvalidas = "Invalid credentials";
                MsgDescargaTablasOk = "System tables were downloaded";
                MsgErrorConexionRed = "You aren't connected to any network";
                MsgErrorPermisoSede = "You don't have permissions to enter headquarters {0}";
                MsgIngresarClave = "You must enter password";
                MsgIngresarUsuario = "You must enter user";
                MsgIniciarSesion = "Please try again to login";
                MsgNo = "No";
                MsgNoExisteTablasSistema = "There aren't system tables for the specified headquarters. Please download data from server";
                MsgNoExisteTablasSistema2 = "The system master tables have not been created, please log in online mode and get the system tables";
                MsgSeleccionarIdioma = "You must select language";
                MsgSeleccionarSede = "You must select headquarters";
                MsgSi = "Yes";
                MsgSincTablasMaestras = "Synchronizing master tables...";
                MsgTablasMaestrasSinPermisoSede = "You can't get master tables because you don't have permission to headquarters {0}";
                MsgUsuarioClaveIncorrectos = "Incorrect username or password";
                MsgUsuarioNoExiste = "The user don't exist";
                TitClave = "Password";
                TitEnLinea = "Online";
                TitPelbefenError = "PELBEFEN - Error";
                TitPelbefenSincronizacion = "PELBEFEN - Synchronization";
                TitPelbefenValidacion = "PELBEFEN - Validation";
                TitIniciarSesion = "Log in";
                TitSeleccioneIdioma = "Select language";
                TitSeleccioneSede = "Select headquarters";
                TitTablasMaestras = "Master tables";
                TitUsuario = "User";
                TitVersion = "Version";

                TitActualizacionDisponible = "There is a new update available.";
                MsgConfirmaActualizar = "Do you want to update?";
                // Same text as TitEnLinea in English, so the two captions cannot be told apart in
                // this language.
                TitConectado = "Online";
                TitDesconectado = "Offline";

                TitManualUsuario = "User manual";

                TitMenuInicio = "Start";
                TitMenuAyuda = "Help";
                TitMenuAcercaDe = "About";
                TitMenuConfiguracion = "Configuration";
                TitMenuSalir = "Exit";
                TitMenuGuardar = "Save";
                TitMenuEliminar = "Delete";
                TitMenuGPS = "GPS";
                TitMenuSondajes = "Drillholes";
                TitMenuEnvioMuestras = "Sample Shipments";
                TitMenuCanales = "Channels";
                TitMenuTarjetas = "Cards";
                TitMenuITAdmin = "IT Admin";
                TitMenuSincronizacion = "Synchronization";


            }

        }
       

        /// <summary>
        /// Static fields shared by every instance and every reader. The constructor above is the
        /// only writer shown, and they stay null until it has run once.
        /// </summary>
        public static string FormatoFecha;
        public static string FormatoFecha2;
        /// <summary>
        /// The only date pattern that stays the same after a language switch. Values formatted with
        /// it can be parsed back no matter which language is active.
        /// </summary>
        public static string FormatoFechaEnvio;
        /// <summary>
        /// Includes seconds, so times formatted with it keep more detail than FormatoFecha or
        /// FormatoFecha2.
        /// </summary>
        public static string FormatoFechaHms;

        /// <summary>
        /// Button and answer texts. MsgOk is "Ok" in both languages.
        /// </summary>
        public static string MsgOk;

        /// <summary>
        /// Placeholder shown as the first picker item when nothing is chosen. MsgInitPickerAll is
        /// the variant meaning every item.
        /// </summary>
        public static string MsgInitPicker;

        public static string MsgInitPickerAll;

        /// <summary>
        /// TitPrefijoEl and TitPrefijoLa both hold "The" after an English construction, so
        /// comparing the two fields cannot tell which gender was meant.
        /// </summary>
        public static string TitPrefijoEl;

        public static string TitPrefijoLa;

        public static string lblBienvenido;

        public static string MsgConfirmaObtenerTablasSistema;

        public static string MsgCredencialesInvalidas;

        public static string MsgDescargaTablasOk;

        public static string MsgErrorConexionRed;

        /// <summary>
        /// Must be formatted with string.Format and exactly one argument. Calling string.Format
        /// with no argument for {0} throws FormatException.
        /// </summary>
        public static string MsgErrorPermisoSede;

        public static string MsgIngresarClave;

        public static string MsgIngresarUsuario;

        public static string MsgIniciarSesion;

        /// <summary>
        /// Set in both branches, so a yes/no dialog built from MsgSi and MsgNo always has non-null
        /// texts once an instance exists.
        /// </summary>
        public static string MsgNo;

        public static string MsgNoExisteTablasSistema;

        public static string MsgNoExisteTablasSistema2;

        public static string MsgSeleccionarIdioma;

        public static string MsgSeleccionarSede;

        public static string MsgSi;

        public static string MsgSincTablasMaestras;

        /// <summary>
        /// Like MsgErrorPermisoSede, this holds one {0} placeholder for the site value in both
        /// languages.
        /// </summary>
        public static string MsgTablasMaestrasSinPermisoSede;

        public static string MsgUsuarioClaveIncorrectos;

        public static string MsgUsuarioNoExiste;

        public static string TitClave;

        /// <summary>
        /// Compare with TitConectado: identical in English, different in Spanish.
        /// </summary>
        public static string TitEnLinea;

        /// <summary>
        /// These three titles start with the same product prefix in both languages.
        /// </summary>
        public static string TitPelbefenError;

        public static string TitPelbefenSincronizacion;

        public static string TitPelbefenValidacion;

        public static string TitIniciarSesion;

        public static string TitSeleccioneIdioma;

        public static string TitSeleccioneSede;

        public static string TitTablasMaestras;

        public static string TitUsuario;

        public static string TitVersion;


        /// <summary>
        /// Followed by MsgConfirmaActualizar. Both are set in each branch, so an update prompt
        /// built from the pair is never half translated.
        /// </summary>
        public static string TitActualizacionDisponible;

        public static string MsgConfirmaActualizar;

        public static string TitConectado;

        public static string TitDesconectado;

        public static string TitManualUsuario;

        /// <summary>
        /// Menu captions. The constructor assigns each of them in both branches, through
        /// TitMenuSincronizacion.
        /// </summary>
        public static string TitMenuInicio;

        public static string TitMenuAyuda;

        public static string TitMenuAcercaDe;

        public static string TitMenuConfiguracion;

        public static string TitMenuSalir;

        public static string TitMenuGuardar;

        public static string TitMenuEliminar;

        /// <summary>
        /// Holds "GPS" in both languages.
        /// </summary>
        public static string TitMenuGPS;

        public static string TitMenuSondajes;

        public static string TitMenuEnvioMuestras;

        public static string TitMenuCanales;

        public static string TitMenuTarjetas;

        /// <summary>
        /// Holds "IT Admin" in both languages.
        /// </summary>
        public static string TitMenuITAdmin;

        /// <summary>
        /// Last field the constructor assigns. Fields declared below this one are not written by
        /// it.
        /// </summary>
        public static string TitMenuSincronizacion;

        /// <summary>
        /// From here to the end of the class, the constructor assigns none of these fields. They
        /// hold null, the static default, until some code writes them, and creating a new Idiomas
        /// instance does not change them.
        /// </summary>
        public static string TitEnvios;

        public static string TitSondajes;

        public static string TitLaboratorio;

        public static string TitMinaProyecto;

        public static string TitVetaArea;

        public static string TitHasta;

        public static string TitLitologia;

        public static string TitAlteracion;

        public static string TitMineralogia;

        public static string TitEstructura;

        public static string TitBrecha;

        public static string TitRQD;

        public static string TitFoto;

        public static string TitAssay;

        public static string TitDatos;

        public static string TitOpciones;

        public static string TitUCreacion;

        public static string TitFCreacion;

        public static string MsgNoHayRegistroAValidar;

        public static string MsgValidacionOK;

        public static string MsgValidarAntesSincronizar;

        public static string MsgNoHayRegistroASincronizar;

        public static string MsgConfirmaSincronizacionAServidor;

        public static string MsgSincronizacionOK;

        public static string MsgSondajeNoRegistrado;

        public static string MsgCanalNoRegistrado;

        public static string MsgTarjetaNoRegistrada;

        public static string MsgEnvioNoRegistrado;

        public static string MsgSincronizacionError;

        public static string MsgNoHayDatosADescargar;

        public static string MsgConfirmaCargaEnBDLocal;

        public static string MsgDescargaDatosOk;

        public static string MsgIngresarFiltro;

        public static string TitCorrecto;

        public static string TitAdvertencia;

        public static string TitError;

        public static string MsgValidandoSondaje;

        public static string MsgValidandoCanal;

        public static string MsgValidandoTarjeta;

        public static string MsgValidandoEnvio;

        public static string MsgSincronizandoSondaje;

        public static string MsgSincronizandoCanal;

        public static string MsgSincronizandoTarjeta;

        public static string MsgSincronizandoEnvio;
        
        public static string MsgDescargandoSondaje;

        public static string MsgDescargandoCanal;

        public static string MsgDescargandoTarjeta;

        public static string MsgGuardandoRespaldoBDLocal;

        public static string MsgDescargandoTablasSistema;

        public static string MsgConsultandoDatosServidor;

        public static string TitElegirEnvioAValidar;

        public static string TitNroEnvio;

        public static string TitObservaciones;

        public static string TitElegirCanalAValidar;

        public static string TitNroCanal;

        public static string TitElegirSondajeAValidar;

        public static string TitNroSondaje;

        public static string TitTema;

        public static string TitElegirTarjetaAValidar;

        public static string TitNroTarjeta;

        public static string TitFiltros;
        public static string TitCodigo;

        public static string TitSeleccionarMinaProy;

        public static string TitDesde;

        public static string TitTemas;

        public static string TitResultados;

        public static string TitElegirCanal;

        public static string TitElegirSondaje;

        public static string TitElegirTarjeta;

        public static string TitCargarMasDatos;

        public static string MsgAcercaDe;

        public static string TitPelbefenConfiguracion;

        public static string MsgBaseDatosExportada;

        public static string MsgArchivoNoSeleccionado;

        public static string MsgImportarBDLocalOk;

        public static string MsgLimpiarBDLocalOk;

        public static string MsgDescargarBDLocalOk;

        public static string TitElegirMetodoBusqueda;

        public static string TitMuestra;

        public static string TitSondaje;

        public static string TitRegistrosEncontrados;

        public static string TitListadoSondajes;

        public static string TitMina_Proyecto;

        public static string TitFecha;

        public static string TitPelbefenEliminacion;

        public static string MsgValidacionFechaHasta;

        public static string MsgConfirmaEliminarSondajes;

        public static string MsgEspereUnMomento;

        public static string TitLector;

        public static string TitDatum;

        public static string TitSeleccionarDatum;

        public static string TitOrigen;

        public static string TitSeleccionarOrigen;

        public static string TitZonaProyectoTrim;

        public static string TitSeleccionarZonaProyecto;

        public static string TitObjetivo;

        public static string TitSeleccionarObjetivo;

        public static string TitCompaniaPerforadora;

        public static string TitSelCompaniaPerforadora;

        public static string TitProfundidadPlaneada;

        public static string TitProfundidadFinal;

        public static string TitFechaInicio;

        public static string TitFechaFin;

        public static string TitEsOrientado;

        public static string TitComentario;

        public static string TitDashboard;

        public static string TitPlanvsReal;

        public static string TitPlan;

        public static string TitReal;

        public static string TitCaracteristicas;

        public static string TitTipo;

        public static string TitDiametro;

        public static string TitLogueo;

        public static string TitMuestras;

        public static string MsgGuardarAntesDeCerrar;

        public static string MsgConfirmaEliminarSondaje;

        public static string TitPelbefenRegistro;

        public static string MsgSondajeBloqueado;

        public static string MsgSondajeIDGuardarOk;

        public static string MsgOcurrioError;

        public static string MsgIngresarSondaje;

        public static string MsgProfundidadPlanEsNro;

        public static string MsgValidacionFechaFinal;

        public static string MsgSondajeYaExiste;

        public static string MsgSondajeNoExiste;

        public static string TitLitologiaAbrev;

        public static string TitAlteracionAbrev;

        public static string TitMineralogiaAbrev;

        public static string TitEstructuraAbrev;

        public static string TitTipoCoordenada;

        public static string TitSelTipoCoordenada;

        public static string TitEste;

        public static string TitNorte;

        public static string TitElevacion;

        public static string TitAzimuth;

        public static string TitDip;

        public static string TitMetodo;

        public static string TitSelMetodo;

        public static string TitCollar;

        public static string MsgValidaCampoNumerico;

        public static string MsgValidaCampoRangoPermitido;

        public static string MsgValidaCampoYaExiste;

        public static string TitProfundidad;

        public static string TitEquipoMedicion;

        public static string TitSelEquipoMedicion;

        public static string TitObservacion;

        public static string TitSurvey;

        public static string MsgGuardarSondajeRegistroOk;

        public static string MsgConfirmaEliminarRegistro;

        public static string MsgValidaFaltaRegistro;

        public static string TitTipoSondaje;

        public static string TitSelTipoSondaje;

        public static string TitSelDiametro;

        public static string MsgValidacionCruceTramos;

        public static string TitCaracteristica;

        public static string MsgValidacionHasta;

        public static string TitGeologo;

        public static string TitSelGeologo;

        public static string TitTramoLogueado;

        public static string TitSelTipo;

        public static string TitSubTipo;

        public static string TitComposicion;

        public static string TitEscala;

        public static string TitZoom;

        public static string TitPelbefenFoto;

        public static string TitSelLitologia;

        public static string TitSelSubTipo;

        public static string TitSelComposicion;

        public static string TitForma;

        public static string TitSelForma;

        public static string TitAmbiente;

        public static string TitSelAmbiente;

        public static string TitFormacion;

        public static string TitSelFormacion;

        public static string TitTamanioGrano;

        public static string TitSelTamanioGrano;

        public static string TitTextura;

        public static string TitSelTextura;

        public static string TitPorcentaje;

        public static string TitInterpretada;

        public static string TitSelLitologiaInterpreatada;

        public static string MsgNoSeEliminoRegistro;

        public static string TitSelAlteracion;

        public static string TitIntensidad;

        public static string TitSelIntensidad;

        public static string TitEstilon;

        public static string TitSelEstilo;

        public static string TitMineral;

        public static string TitSelMineral;

        public static string TitMagnetico;

        public static string TitSelMagnetico;

        public static string TitDensidadFracturacion;

        public static string TitSelDensidadFracturacion;

        public static string TitSusceptibilidadMagnetica;

        public static string TitMeteorizacion;

        public static string TitSelMeteorizacion;

        public static string TitVenilla;

        public static string TitAlteracionInterpretada;

        public static string TitSelAlteracionInterpretada;

        public static string TitZonaMin;

        public static string TitJarosita;

        public static string TitSelJarosita;

        public static string TitSelHematita;

        public static string TitHematita;

        public static string TitGoethita;

        public static string TitSelGoethita;

        public static string TitLimonita;

        public static string TitVenillaPorTramo;

        public static string TitZonaMineralizada;

        public static string TitSelZonaMineraliazada;

        public static string TitTipoEstructura;

        public static string TitSelTipoEstructura;

        public static string TitTipoRelleno;

        public static string TitSelTipoRelleno;

        public static string TitAngEje;

        public static string TitComponente;

        public static string TitSelComponente;

        public static string MsgValidacionComponenteTramos;

        public static string MsgValidacionNoExisteTramoBrecha;

        public static string TitAgregar;

        public static string TitRecuperacion;

        public static string TitInclinacion;

        public static string TitResistencia;

        public static string TitSelResistencia;

        public static string TitValorResistencia;

        public static string TitEspaciamiento;

        public static string TitSelEspaciamiento;

        public static string TitValorEspaciamiento;

        public static string TitPersistencia;

        public static string TitSelPersistencia;

        public static string TitValorPersistencia;

        public static string TitApertura;

        public static string TitSelApertura;

        public static string TitValorApertura;

        public static string TitRugosidad;

        public static string TitSelRugosidad;

        public static string TitValorRugosidad;

        public static string TitRelleno;

        public static string TitSelRelleno;

        public static string TitValorRelleno;

        public static string TitValueAlteracion;

        public static string TitAgua;

        public static string TitSelAgua;

        public static string TitValorAgua;

        public static string TitRqdRmr;

        public static string TitSelRqdRmr;

        public static string TitValorRqdRmr;

        public static string TitIntemperismo;

        public static string TitSelIntemperismo;

        public static string TitTomarFoto;

        public static string TitAbrirImagen;

        public static string TitParticiones;

        public static string TitParticion;

        public static string TitItem;

        public static string MsgConfirmaEliminarParticion;

        public static string MsgValidaPermisoGaleria;

        public static string MsgValidaTamanioMaxImagen;

        public static string MsgFotoImagenNoSoportado;

        public static string TitGenerar;

        public static string TitElementos;

        public static string MsgValidaCantidadElementosSel;

        public static string MsgNoHayRegistrosMostrar;

        public static string MsgGenerando;

        public static string TitHojaLogueo;

        public static string MsgProcesandoDatos;

        public static string MsgObteniendoDatos;

        public static string TitImpacto;

        public static string TitCota;

        public static string TitTramo;

        public static string TitDescripcion;

        public static string TitLeyes;

        public static string TitRegistroLogueoGeo;

        public static string TitPagina;

        public static string TitTipoDeMuestra;

        public static string TitSelTipoDeMuestra;

        public static string TitNroMuestra;

        public static string TitMuestraPrecedente;

        public static string TitTipoQAQC;

        public static string TitSelTipoQAQC;

        public static string TitOriginal;

        public static string TitLongitud;

        public static string TitSelVetaArea;

        public static string MsgMuestraYaExiste;

        public static string MsgMuestraYaExisteTramo;

        public static string MsgMuestraYaExisteComo;

        public static string MsgMuestraYaExisteComoQaqc;

        public static string MsgDiferenciaTramoMax;

        public static string MsgDiferenciaTramoMin;

        public static string TitMuestraOriginal;

        public static string MsgValidaMuestraIgualOriginal;

        public static string MsgRegistroNoExiste;

        public static string TitMuestraEstandar;

        public static string TitCanal;

        public static string TitListadoCanales;

        public static string TitCanales;

        public static string MsgConfirmarEliminarAllRegistrosBD;

        public static string TitAlias;

        public static string TitMetodoCalculo;

        public static string TitVeta;

        public static string TitSelVeta;

        public static string TitNivel;

        public static string TitSelNivel;

        public static string TitLabor;

        public static string TitSelLabor;

        public static string TitCorte;

        public static string TitSelCorte;

        public static string TitAzimutBuzVeta;

        public static string TitAnguloBuzVeta;

        public static string TitAnchoLabor;

        public static string TitAnchoDeVeta;

        public static string MsgGuardarRegistroTipoOk;

        public static string TitIngresarCanal;

        public static string TitSelMetodoCalculo;

        public static string MsgValidaCampoNoNegativo;

        public static string MsgObteniendoCoordenadas;

        public static string MsgFaltaDefinirSistCoord;

        public static string TitCoordenadas;

        public static string TitPotencia;

        public static string TitMetodoMuestreo;

        public static string TitSelMetodoMuestreo;

        public static string TitCajaVeta;

        public static string TitSelCajaVeta;

        public static string TitDestino;

        public static string TitSelDestino;

        public static string MsgTramoSinMuestra;

        public static string TitDipDireccion;

        public static string TitComposicionBrecha;

        public static string TitSelComposicionBrecha;

        public static string TitTexturaBrecha;

        public static string TitSelTexturaBrecha;

        public static string MsgTramoSinMuestraTipoBrecha;

        public static string TitDespacho;

        public static string TitDespachos;

        public static string TitMuestraControl;

        /// <summary>
        /// Unlike its neighbours, the name starts with "Tip" rather than "Tit"; references must use
        /// it exactly as declared.
        /// </summary>
        public static string TipEnvio;

        public static string TitProyecto;

        public static string TitNroControl;

        public static string TitSelLaboratorio;

        public static string TitMetodoPreparacion;

        public static string TitSelMetodoPreparacion;

        public static string TitAnalisisSuite;

        public static string TitSelAnalisisSuite;

        public static string TitMetodoLaboratorio;

        public static string TitTransportista;

        public static string TitTipoDeTarjeta;

        public static string TitSelTipoDeTarjeta;

        public static string TitTipoMuestreo;

        public static string TitSelTipoMuestreo;

        public static string TitInstruccionesAnalisis;

        public static string MsgConfirmarEliminarEnvio;

        public static string TitPrincipal;

        public static string TitEnvio;

        public static string TitIngresar;

        public static string TitLugarDeEnvio;

        public static string TitNroSaco;

        public static string MsgMuestraExisteEnEnvio;

        public static string TitInterlab;

        public static string TitLamuestra;

        public static string MsgValidaMuestraEnRango;

        public static string MsgValidaMuestraUsadaComo;

        public static string TitDuplicado;

        public static string TitEstandarBlanco;

        public static string TitEstandar;

        public static string MsgValidaMuestraDiferente;

        public static string MsgValidaMuestraRegistrada;

        public static string TitListadoTarjetas;

        public static string TitTarjetas;

        public static string TitMaterialMuestreo;

        public static string TitAnchoRoca;

        public static string TitLargoRoca;

        public static string TitSedimento;

        public static string TitAnchoAgua;

        public static string TitLongitudMuestreo;

        public static string TitPh;

        public static string TitFlujo;

        public static string TitInclinacionPendiente;

        public static string TitPuntosAu;

        public static string TitFeO3;

        public static string TitMnO3;

        public static string TitAlO3;

        public static string TitPresenciaMaterialOrg;

        public static string TitTipoSuperficie;

        public static string TitTamizCampo;

        public static string TitDimMuestraAncho;

        public static string TitDimMuestraLargo;

        public static string TitHumedoSeco;

        public static string TitGrava;

        public static string TitArena;

        public static string TitArenaFina;

        public static string TitArcilla;

        public static string TitOrganico;

        public static string TitHorizonte;

        public static string TitHorizonteDescriptor;

        public static string TitSeleccionar;

        public static string TitSuelo;

        public static string TitTarjeta;

        public static string MsgValidaTipoLitBrecha;

        public static string MsgValidaBrechaConLitologia;

        public static string ValNoDuplicarComponenteBrecha;

        public static string TitReloguear;

        public static string TitSelVersion;

        public static string MsgConfirmarRelogueo;

        public static string MsgValidaDesdeMinimo;

        public static string MsgValidaHastaMaximo;

        public static string TitTramosParticion;

        public static string TitSede;

        public static string TitResultadoDeBusqueda;

        public static string TitNombres;

        public static string TitApellidos;

        public static string TitRol;

        public static string MsgErrorRegistrosExportar;

        public static string TitBuscar;

        public static string TitExportar;

        public static string TitEjecutar;

        public static string MsgExportarOk;

        public static string TitHoja;

        public static string TitTipoSesion;

        public static string TitTerminal;

        public static string TitIP;

        public static string TitVersionApp;

        public static string TitServidor;

        public static string TitBaseDatos;

        public static string TitEstado;

        public static string MsgVerificandoConexionSede;

        public static string TitFileID;

        public static string TitFileType;

        public static string TitDrive;

        public static string TitNombreLogico;

        public static string TitNombreFisico;

        public static string TitTamanioArchivoMB;

        public static string TitEspacioUtilizadoMB;

        public static string TitEspacioLibre;

        public static string TitTamanioMaximo;

        public static string TitPorcCrecimientoHabilitado;

        public static string TitRatioCrecimiento;

        public static string TitFechaActual;

        public static string TitTabla;

        public static string TitMensaje;

        public static string TitHoleId;

        public static string TitSampleId;

        public static string TitDensidad;

        public static string TitFragmentoDeRoca;

        public static string TitItrioPpm;

        public static string TitEnvioMuestras;

        public static string TitValidacion;

        public static string TitIncorrecto;

        public static string TitSincronizacion;

        public static string TitInicio;

        public static string TitFin;

        public static string TitProceso;

        public static string TitResumen;

        public static string TitGenerarReporte;

        public static string MsgGenerandoReporte;

        public static string MsgReporteGeneradoOk;

        public static string MsgReporteGeneradoError;

        public static string MsgDespachoSinMuestras;

        public static string TitTotalFilas;

        public static string TitMbUsados;

        public static string TitMbAsignados;

        public static string MsgValidaCampoDistintoCero;

        public static string TitTorioPpm;

        public static string TitCerioPpm;

        public static string TitCopiarTema;

        public static string MsgConfirmarCopiaTemas;

        public static string MsgCopiarDatosOk;

        public static string TitAceptar;

        public static string TitCancelar;

        /// <summary>
        /// Like the other fields below TitMenuSincronizacion, this reads null unless assigned.
        /// String concatenation treats null as empty text, but passing null as the format to
        /// string.Format throws ArgumentNullException.
        /// </summary>
        public static string MsgValidaProfundidadSondaje;
    }
}
