// Row ids of the back end's data chosen here; the replacement server's seed uses the same ids.
//   SistemaPrefijoEnt.Entidad.Metodo = 90   SistemaEntidad row: collar survey methods (the "Método" picker of EnvioSondajesCollarViewModel); the code uses no literal for it, and 90 is past the highest entity id it uses (89)
//   EnumTipoMuestra.Muestra = 6             TipoMuestra row: duplicate of a sample (ingreso 71)
//   EnumTipoMuestra.Canaleta = 7            TipoMuestra row: duplicate of a channel sample (ingreso 71)
//   EnumTipoMuestra.Duplicado = 8           TipoMuestra row: field duplicate (ingreso 71)
//   (EnvioCanalesAssayViewModel.Properties.cs shows 6, 7 and 8 are the three duplicate types of ingreso 71; only which name gets which of them is chosen here.)
//
// Every other value below is the literal that sibling code writes for the same thing; the comment
// on each type names where it comes from. SendTask values: 1 new, -2 changed (the parent is posted
// with its full child lists, so a child row saved or removed is also -2), -3 delete the parent
// with all its children.

using System;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace DrameVia.Helpers
{
    /// <summary>
    /// SistemaEntidad ids loaded by the channel assay screen (as its offline Fill methods: 81, 1, 2).
    /// </summary>
    public enum SistemEntities
    {
        Prospecto = 1,
        Destino = 2,
        Muestra_Canal_Assay = 81,
    }

    /// <summary>
    /// SistemaPrefijo ids of the channel record types (the channel assay record type is 2667).
    /// </summary>
    public enum SystemPrefixEnt
    {
        MuestraAssay = 2667,
    }

    /// <summary>
    /// TipoMuestra id of a channel sample (type 2, as FillMuestra saves it); type 5 is a dispatch
    /// number not yet taken (EnvioCanalesAssayViewModel.Save.cs).
    /// </summary>
    public enum SampleTypeEnt
    {
        Muestra = 2,
    }

    /// <summary>
    /// TipoMuestra ids (and the two iIdTipoMuestraIngreso ids Lista1/Lista3) used by the channel and
    /// drill-hole assay screens. Aliases share a value: the drill-hole names mirror the channel
    /// literals (71 with 12/13 for QA/QC, 70 with the default type).
    /// </summary>
    public enum EnumTipoMuestra
    {
        Primaria = 2,
        DIAMANTINA = 3,
        Sondaje = 5,
        Muestra = 6,
        Canaleta = 7,
        Duplicado = 8,
        Panel = 12,
        QAQCExploracion = 12,
        PACKER_DUPLICADO = 12,
        Bls = 13,
        QAQCChip = 13,
        PACKER_BLANCO = 13,
        Lista3 = 70,
        Lista1 = 71,
    }

    /// <summary>
    /// iIdTipoMuestraIngreso ids of the channel sample types (70 and 71 in EnvioCanalesAssayViewModel.cs).
    /// </summary>
    public enum EnumTipoMuestraIngreso
    {
        Geoquimica = 70,
        Fito = 71,
    }

    /// <summary>
    /// TipoMuestra ids of the drill-hole assay checks: 5 is no conflict, 2 is reported with its
    /// channel and 3 with its hole (EnvioSondajesAssayViewModel.StandardValidation.cs).
    /// </summary>
    public enum EnmTipoMuestra
    {
        eImportacionChannel = 2,
        eAssay = 3,
        eImportacionAssay = 3,
        ePC = 5,
    }

    /// <summary>
    /// TipoMuestra ids of the drill-hole assay checks (same literals as <see cref="EnmTipoMuestra"/>).
    /// </summary>
    public enum EnumTiposMuestra
    {
        Sondaje = 2,
        ManualQAQC = 3,
        Ore = 5,
    }

    /// <summary>
    /// iIdTipoMuestraIngreso ids of the drill-hole assay sample types (the channel's 71 and 70).
    /// </summary>
    public enum EnumTipoIngresoMuestra
    {
        ARRIBA_CLIENTE = 70,
        CAMPO = 71,
    }

    /// <summary>
    /// SistemaEntidad ids loaded by the drill-hole assay screen: record types 59 and options 82, as
    /// ListEnvioSondajesAssayViewModel.
    /// </summary>
    public enum EnumCatalogo
    {
        TIPO_FORMATO = 59,
        VISIBILIDAD = 82,
    }

    /// <summary>
    /// SistemaPrefijo id of the drill-hole assay option (2682).
    /// </summary>
    public enum EnumDefecto
    {
        ESTILO1 = 2682,
    }

    /// <summary>
    /// SendTask value of a drill-hole send whose assay list changed (-2, as EnvioSondajesAssayViewModel.Save.cs).
    /// </summary>
    public enum EnumSendTask
    {
        DESHABILITAR_ENDOFHOLE = -2,
    }

    /// <summary>
    /// SistemaEntidad id of the drill-hole record types (59), online and offline.
    /// </summary>
    public enum EnumSistemaEntidad
    {
        TIPO_FORMATO = 59,
        ConsultaQAQC = 59,
    }

    /// <summary>
    /// SistemaPrefijo id of the drill-hole assay record type (264).
    /// </summary>
    public enum EnumTipoFormato
    {
        ASSAY = 264,
    }

    /// <summary>
    /// Table names, used through ToString() to compare with VTabla.
    /// </summary>
    public enum EnumTablasBD
    {
        Muestra,
    }

    /// <summary>
    /// onOptionsMenu values of the drill-hole assay screen: 1 new record, 2 existing record.
    /// Constants, because the event takes an int.
    /// </summary>
    public static class NavigationMenu
    {
        public const int SondajeAssaySave = 1;
        public const int SondajeAssayRegister = 2;
    }

    /// <summary>
    /// Connectivity check used before sending assay results.
    /// </summary>
    public static class ComunFunctions
    {
        /// <summary>
        /// True when the device reports internet access. Where Xamarin.Essentials has no
        /// implementation (e.g. desktop Linux), falls back to Variables.OnLine.
        /// </summary>
        public static Task<bool> CheckConnection()
        {
            try
            {
                return Task.FromResult(Connectivity.NetworkAccess == NetworkAccess.Internet);
            }
            catch (Exception)
            {
                return Task.FromResult(DrameVia.Common.Variables.OnLine);
            }
        }
    }

    /// <summary>
    /// SistemaEntidad ids loaded by the channel alteration screen: 81 record types, 10 magnetism,
    /// 8 fracture density (as EnvioTarjetasAlteracionViewModel).
    /// </summary>
    public enum TablaMaestraEnum
    {
        MUESTRA_DENSIDAD_FRACTURACION = 8,
        JERARQUIA_ALTERACION_MAGNETICO = 10,
        LOCALIZACION_TIPO_REGISTRO_GEOLOGICO = 81,
    }

    /// <summary>
    /// SistemaPrefijo id of the channel alteration record type (2668).
    /// </summary>
    public enum TipoRegistroEnum
    {
        ALTERACION = 2668,
    }

    /// <summary>
    /// Ids used by the channel breccia/assay lists and the log sheet.
    /// </summary>
    public static class Enumerados
    {
        /// <summary>
        /// SistemaEntidad ids: 81 channel record types, 62 breccia components.
        /// </summary>
        public enum EnumSistemaEntidad
        {
            CANAL_LITOLOGIA_BRECHA = 62,
            CANAL = 81,
        }

        /// <summary>
        /// SistemaPrefijo ids of channel record types: 2667 assay, 2671 breccia.
        /// </summary>
        public enum EnumCanalTipoRegistro
        {
            AGREGAR_3 = 2667,
            AGREGAR = 2671,
        }

        /// <summary>
        /// SistemaEntidad ids of the drill-hole record types (59) and their options (82).
        /// </summary>
        public enum EnumEntidadRegistro
        {
            SondajeRegistro = 59,
            Sondaje = 82,
        }

        /// <summary>
        /// SistemaPrefijo id of the 7" log sheet option (2727).
        /// </summary>
        public enum EnumOpciones
        {
            ListaSondaje = 2727,
        }

        /// <summary>
        /// SistemaPrefijo id of the drill-hole logging record type (263).
        /// </summary>
        public enum EnumSondajeTipoRegistro
        {
            LogueoLitologia = 263,
        }
    }

    /// <summary>
    /// Toolbar and onOptionsMenu values of CommonToolbarPage for the RQD page.
    /// </summary>
    public static class Enumeradores
    {
        /// <summary>
        /// EditModeMenu command parameters: 1 home, 2 delete, 3 save.
        /// </summary>
        public enum NewEditToolBarOptions
        {
            Cancelar = 1,
            Delete = 2,
            Save = 3,
        }

        /// <summary>
        /// onOptionsMenu values: 1 new record.
        /// </summary>
        public enum OpcionesMenu
        {
            Nuevo = 1,
        }
    }

    /// <summary>
    /// SendTask values of a dispatch send.
    /// </summary>
    public enum EnumsRegisterTask
    {
        New = 1,
        Modifiy = -2,
        Delete = -3,
    }

    /// <summary>
    /// Holder of the RQD send value.
    /// </summary>
    public static class NumByte
    {
        /// <summary>
        /// SendTask of an RQD save or delete: the hole is posted with its full RQD list (-2).
        /// </summary>
        public enum Status
        {
            BDelete = -2,
        }
    }

    /// <summary>
    /// Ids used by the RQD screen, as ListEnvioSondajesRqdViewModel.
    /// </summary>
    public static class NumSistemaEntidad
    {
        /// <summary>
        /// SistemaEntidad id of the drill-hole record types (59).
        /// </summary>
        public enum SistemaEntidad
        {
            TiposRegistro = 59,
        }

        /// <summary>
        /// SistemaPrefijo id of the logging record type (263).
        /// </summary>
        public enum TiposRegistro
        {
            DatosEstructurale = 263,
        }

        /// <summary>
        /// SistemaPrefijo id of the RQD option (2681).
        /// </summary>
        public enum Opciones
        {
            RQD = 2681,
        }
    }

    /// <summary>
    /// SistemaPrefijo id of the scale forced before the graphic log opens (2710).
    /// </summary>
    public enum ValueScale
    {
        Digital = 2710,
    }

    /// <summary>
    /// SendTask value of a structure save or delete (-2).
    /// </summary>
    public enum ValueSendTask
    {
        Editar = -2,
    }

    /// <summary>
    /// SendTask value of a channel survey save or delete: the channel is resent with its full
    /// survey list (-2, as the sibling channel screens).
    /// </summary>
    public enum SendTask
    {
        Remover = -2,
    }

    /// <summary>
    /// SistemaEntidad ids of the digital lithology list: 87 logging types, 59 record types, 88 scales.
    /// </summary>
    public enum SistemaEntidadEnum
    {
        TipoLogueo = 59,
        TipoLogueoLitologia = 87,
        TipoEscala = 88,
    }

    /// <summary>
    /// SistemaPrefijo ids of the logging types: 2706 manual, 2707 digital.
    /// </summary>
    public enum TipoLogueoLitologiaEnum
    {
        ManualLitologia = 2706,
        DigitalLitologia = 2707,
    }

    /// <summary>
    /// SistemaPrefijo id of the lithology option (2676).
    /// </summary>
    public enum TipoLogueoBasicoEnum
    {
        IngresarLitologiaDigital = 2676,
    }

    /// <summary>
    /// SistemaPrefijo id of the drill-hole logging record type (263).
    /// </summary>
    public enum TipoLogueoEnum
    {
        SondajeLogueo = 263,
    }

    /// <summary>
    /// SistemaPrefijo ids of the digital structure list: record type 263, option 2679, logging
    /// types 2707 (digital) and 2706 (photo-based page).
    /// </summary>
    public enum SistemaPrefijosDigitalizacionEnum
    {
        RegistroFotograficoEstructurasSondaje = 263,
        OpcionLogueoEstructuraSondaje = 2679,
        LogueoFotograficoEstructuraSondaje = 2706,
        LogueoGeotecnicoEstructuraSondaje = 2707,
    }

    /// <summary>
    /// SistemaEntidad ids of the digital structure list: 87 logging types, 59 record types, 88 scales.
    /// </summary>
    public enum PrefijosCatalogosSistema
    {
        TipoLogueoRegistroFotograficoGeotecnico = 59,
        TiposLogueoGeotecnico = 87,
        EscalaDibujoEstructuraGeotecnico = 88,
    }

    /// <summary>
    /// List-toolbar values of CommonToolbarPage: 1 home, 2 add, 3 re-log, 4 copy topic.
    /// </summary>
    public enum TipoOpcionSondaje
    {
        Regresar = 1,
        Guardar = 2,
        Relogueo = 3,
        Reporte = 4,
    }

    /// <summary>
    /// Holder of the list-toolbar values.
    /// </summary>
    public static class GlobalVar
    {
        /// <summary>
        /// List-toolbar values of CommonToolbarPage: 1 home, 2 add, 3 re-log, 4 copy topic.
        /// </summary>
        public enum OpcionesList
        {
            RegresarBandeja = 1,
            AddIntervalo = 2,
            EnviarRelogear = 3,
            CopyTema = 4,
        }
    }

    /// <summary>
    /// onOptionsMenu values: 1 new record.
    /// </summary>
    public enum OptionMenu
    {
        New = 1,
    }

    /// <summary>
    /// EditModeMenu command parameters of CommonToolbarPage: 1 home, 2 delete, 3 save.
    /// </summary>
    public enum NewAndEditModeMenu
    {
        Back = 1,
        Delete = 2,
        Save = 3,
    }

    /// <summary>
    /// EditModeMenu command parameters of CommonToolbarPage: 1 home, 2 delete, 3 save.
    /// </summary>
    public enum EnumPituloModalCommonToolbarPage
    {
        Cancelar = 1,
        Eliminar = 2,
        Guardar = 3,
    }
}

namespace DrameVia.Models.Administracion
{
    /// <summary>
    /// SistemaPrefijo ids of the IT-admin menu (entity 89), as the ITAdm* view models select them.
    /// Here because NavigateTo.cs does not import DrameVia.Helpers.
    /// </summary>
    public enum SistemaPrefijoEnumEnt
    {
        TipoConsultSesionPorUsuario = 2721,
        ListadoDeUsuarios = 2722,
        ConsultaEstadoServidores = 2723,
        EspacioEnDisco = 2724,
        TipoDiccionarioDbTableTraductor = 2725,
        TipoEjecutarScript = 2726,
        TamaniosTablasConExtencionLog = 2734,
    }
}

namespace DrameVia.Controls
{
    /// <summary>
    /// IT-admin toolbar values of CommonToolbarPage: 5 search, 6 export. Here because
    /// ITAdmTamanioTablasPage does not import DrameVia.Helpers.
    /// </summary>
    public enum OpcionesMenu
    {
        Search = 5,
        Export = 6,
    }
}
