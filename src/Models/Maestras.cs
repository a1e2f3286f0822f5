/*
 * Bundles reference catalogs into one object: each of its 51 properties is a List holding one
 * entity type. No property has an initializer, so every list is null until a caller assigns it,
 * and code that reads a list must handle null. It has no table attribute and no behaviour of its
 * own.
 */
using System.Collections.Generic;
using DrameVia.Models.Administracion;
using DrameVia.Models.Geologia;
using DrameVia.Models.General;
using DrameVia.Models.Seguridad;

namespace DrameVia.Models
{
    public class Maestras
    {
        /// <summary>
        /// Most properties are named after their element type, so inside this class a name such as
        /// SistemaPrefijoEnt can refer to either the property or the type, and C# resolves it by
        /// context.
        /// </summary>
        public List<SistemaPrefijoEnt> SistemaPrefijoEnt { get; set; }
        public List<MetodoPreparacionEnt> MetodoPreparacionEnt { get; set; }
        public List<LaboratorioEnt> LaboratorioEnt { get; set; }
        public List<ConjuntoAnalisisEnt> ConjuntoAnalisisEnt { get; set; }
        public List<TipoMuestreoEnt> TipoMuestreoEnt { get; set; }
        public List<ProspectoEnt> ProspectoEnt { get; set; }
        public List<SistemaUsuarioEnt> SistemaUsuarioEnt { get; set; }
        public List<SistemaUsuarioValorOrganizacionalEnt> SistemaUsuarioValorOrganizacionalEnt { get; set; }
        public List<ConjuntoAnalisisMetodoEnt> ConjuntoAnalisisMetodoEnt { get; set; }
        public List<ProyectoEnt> ProyectoEnt { get; set; }
        public List<SubTipoMuestraEnt> SubTipoMuestraEnt { get; set; }
        public List<TipoMuestraEnt> TipoMuestraEnt { get; set; }
        /// <summary>
        /// The element types of these lithology lists, and of the LitologiaForma, Formacion,
        /// LitologiaAmbiente, TamanoGrano, LitologiaTextura and LitologiaInterpretada lists further
        /// down, match by name the optional id fields of LogueoLitologiaEnt.
        /// </summary>
        public List<LitologiaEnt> LitologiaEnt { get; set; }
        public List<LitologiaSubtipoEnt> LitologiaSubtipoEnt { get; set; }
        public List<LitologiaComposicionEnt> LitologiaComposicionEnt { get; set; }
        public List<MetodoMuestreoEnt> MetodoMuestreoEnt { get; set; }
        public List<AlteracionEnt> AlteracionEnt { get; set; }
        public List<AlteracionIntensidadEnt> AlteracionIntensidadEnt { get; set; }
        public List<AlteracionEstiloEnt> AlteracionEstiloEnt { get; set; }
        /// <summary>
        /// MineralEnt, MineralEstiloEnt and, further down, ZonaMineralizadaEnt match by name the
        /// mineral, style and zone ids on LogueoMineralogiaEnt.
        /// </summary>
        public List<MineralEnt> MineralEnt { get; set; }
        public List<MineralEstiloEnt> MineralEstiloEnt { get; set; }
        public List<EstructuraEnt> EstructuraEnt { get; set; }
        public List<TipoRellenoEnt> TipoRellenoEnt { get; set; }
        public List<ComposicionBrechaEnt> ComposicionBrechaEnt { get; set; }
        public List<TexturaBrechaEnt> TexturaBrechaEnt { get; set; }
        public List<ProyectoDatumEnt> ProyectoDatumEnt { get; set; }
        public List<DatumEnt> DatumEnt { get; set; }
        public List<MetodoCalculoEnt> MetodoCalculoEnt { get; set; }
        public List<NivelEnt> NivelEnt { get; set; }
        public List<LaborEnt> LaborEnt { get; set; }
        public List<CorteEnt> CorteEnt { get; set; }
        public List<MetodoLaboratorioEnt> MetodoLaboratorioEnt { get; set; }
        public List<SistemaUsuarioOpcionesAccionesEnt> SistemaUsuarioOpcionesAccionesEnt { get; set; }
        public List<SistemaOpcionesEnt> SistemaOpcionesEnt { get; set; }
        public List<ZonaProyectoEnt> ZonaProyectoEnt { get; set; }
        public List<CompaniaPerforadoraEnt> CompaniaPerforadoraEnt { get; set; }
        public List<LitologiaFormaEnt> LitologiaFormaEnt { get; set; }
        public List<FormacionEnt> FormacionEnt { get; set; }
        public List<LitologiaAmbienteEnt> LitologiaAmbienteEnt { get; set; }
        public List<TamanoGranoEnt> TamanoGranoEnt { get; set; }
        public List<LitologiaTexturaEnt> LitologiaTexturaEnt { get; set; }
        public List<ZonaMineralizadaEnt> ZonaMineralizadaEnt { get; set; }
        public List<LitologiaInterpretadaEnt> LitologiaInterpretadaEnt { get; set; }
        public List<AlteracionInterpretadaEnt> AlteracionInterpretadaEnt { get; set; }
        public List<HorizonteDescriptorEnt> HorizonteDescriptorEnt { get; set; }
        public List<HorizonteEnt> HorizonteEnt { get; set; }
        /// <summary>
        /// Tamiz and SistemaMensajes are the only two properties not named after their element
        /// type.
        /// </summary>
        public List<TamizEnt> Tamiz { get; set; }
        public List<TipoSuperficieEnt> TipoSuperficieEnt { get; set; }
        public List<MaterialMuestreoEnt> MaterialMuestreoEnt { get; set; }
        public List<SedeEnt> SedeEnt { get; set; }
        public List<SistemaMensajesEnt> SistemaMensajes { get; set; }
    }
}
