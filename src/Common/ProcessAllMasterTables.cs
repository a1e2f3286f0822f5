/*
 * Downloads every master table for a sede from a backend service in one HTTP request and copies
 * each table into local SQLite storage. GetAllMasterTables builds the request URI from the sede's
 * two strings, parses the JSON body into a Maestras object, and then awaits one private helper per
 * list property in a fixed sequence. Each helper finishes before the next one starts. Every helper
 * has the same shape: it skips a null list, otherwise it builds its own service instance, awaits
 * CreateDatabaseAsync and then awaits InsertAll with the list. Nothing is kept between calls; the
 * helpers share only the deserialized Maestras object, and a failure at any step stops all the
 * steps after it.
 */
using DrameVia.Utils;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using System.Collections.Generic;
using DrameVia.Models;
using DrameVia.Models.General;
using DrameVia.Models.Administracion;
using DrameVia.Models.Seguridad;
using DrameVia.Services.Sqlite;
using DrameVia.Models.Geologia;

namespace DrameVia.Common
{
    /// <summary>
    /// Has no fields, so each call to GetAllMasterTables works only with its own HttpClient and the
    /// service instances its helpers create.
    /// </summary>
    public class ProcessAllMasterTables
    {
        /// <summary>
        /// Precondition: sede must be non-null and have vCadena and vCadenaSeguridad set.
        /// Uri.EscapeDataString throws ArgumentNullException on a null string, so a missing value
        /// fails before any request is sent. HTTP, status and JSON errors all reach the caller as
        /// exceptions.
        /// </summary>
        public async Task GetAllMasterTables(SedeEnt sede)
        {
            // All the saves below are awaited inside this using block, so the client is disposed
            // only after the last helper has finished.
            using (var client = new HttpClient())
            {
                //Time out a la espera de la respuesta del servidor en backend
                client.Timeout = TimeSpan.FromMinutes(30);
                // Both values are percent-encoded before formatting so characters like spaces, '&'
                // or '=' cannot break the URL; for example 'a b&c' becomes 'a%20b%26c'.
                var escaped = Uri.EscapeDataString(sede.vCadena);
                var escapedCadenaSeguridad = Uri.EscapeDataString(sede.vCadenaSeguridad);
                // The escaped values are format arguments 0 and 1 of the template, so their order
                // must match the placeholders the template uses.
                var uri = String.Format(UrlServices.uriGetAllMaestras, escaped, escapedCadenaSeguridad);
                // The full URI, query included, is stored as BaseAddress and then passed straight
                // back to GetAsync as an absolute URI, so the request goes to exactly this
                // address.
                client.BaseAddress = new Uri(uri);

                // GetAsync buffers the whole response, so the 30-minute timeout covers the body as
                // well. When it elapses, a TaskCanceledException is thrown and no table is
                // written.
                HttpResponseMessage response = await client.GetAsync(client.BaseAddress);
                // Any status outside 200–299 throws HttpRequestException here, so a server error
                // body is never deserialized.
                response.EnsureSuccessStatusCode();
                // The whole body is held in memory as one string, so memory use grows with the
                // combined size of every table.
                string content = response.Content.ReadAsStringAsync().Result;
                // Json.NET matches JSON properties to Maestras members by name. A table absent
                // from the JSON keeps whatever default Maestras gives that property, and if that
                // default is null the matching helper skips it.
                Maestras master = JsonConvert.DeserializeObject<Maestras>(content);
                // If the body is the JSON literal null, master is null and the method returns
                // without writing anything or raising an error.
                if (master != null)
                {
                    // The saves run strictly one after another in this order. If one throws, the
                    // helpers listed after it do not run. Users come first, and GetAllUsersSystem
                    // also trims their names before saving.
                    await GetAllUsersSystem(master.SistemaUsuarioEnt);
                    await GetAllValorOrganizacional(master.SistemaUsuarioValorOrganizacionalEnt);
                    await GetAllSistemaPrefijo(master.SistemaPrefijoEnt);
                    await GetAllLaboratorio(master.LaboratorioEnt);
                    await GetAllMetodoPreparacion(master.MetodoPreparacionEnt);
                    await GetAllConjuntoAnalisis(master.ConjuntoAnalisisEnt);
                    await GetAllTipoMuestreo(master.TipoMuestreoEnt);
                    await GetAllProspecto(master.ProspectoEnt);
                    await GetAllConjuntoAnalisisMetodo(master.ConjuntoAnalisisMetodoEnt);
                    await GetAllProyectos(master.ProyectoEnt);
                    await GetAllsubTipoMuestra(master.SubTipoMuestraEnt);
                    await GetAllTipoMuestra(master.TipoMuestraEnt);
                    await GetAllLitologia(master.LitologiaEnt);
                    await GetAllLitologiaSubtipo(master.LitologiaSubtipoEnt);
                    await GetAllLitologiaComposicion(master.LitologiaComposicionEnt);
                    await GetAllMetodoMuestreo(master.MetodoMuestreoEnt);
                    await GettAllAlteracion(master.AlteracionEnt);
                    await GettAllAlteracionIntensidad(master.AlteracionIntensidadEnt);
                    await GettAllAlteracionEstilo(master.AlteracionEstiloEnt);
                    await GettAllMineral(master.MineralEnt);
                    await GettAllMineralEstilo(master.MineralEstiloEnt);
                    await GettAllEstructura(master.EstructuraEnt);
                    await GettAllTipoRelleno(master.TipoRellenoEnt);
                    await GettAllComposicionBrecha(master.ComposicionBrechaEnt);
                    await GettAllTexturaBrecha(master.TexturaBrechaEnt);
                    await GettAllProyectoDatum(master.ProyectoDatumEnt);
                    await GettAllDatum(master.DatumEnt);
                    await GettAllNivel(master.NivelEnt);
                    await GettAllLabor(master.LaborEnt);
                    await GettAllMetodoCalculo(master.MetodoCalculoEnt);
                    await GettAllCortes(master.CorteEnt);
                    await GettAllMetodoLaboratorio(master.MetodoLaboratorioEnt);
                    await GetAllSistemaUsuarioOpcionesAcciones(master.SistemaUsuarioOpcionesAccionesEnt);
                    await GetAllSistemaOpciones(master.SistemaOpcionesEnt);
                    await GetAllZonaProyecto(master.ZonaProyectoEnt);
                    await GetAllCompaniaPerforadora(master.CompaniaPerforadoraEnt);
                    await GetAllLitologiaFormaEnt(master.LitologiaFormaEnt);
                    await GetAllFormacionEnt(master.FormacionEnt);
                    await GetAllLitologiaAmbienteEnt(master.LitologiaAmbienteEnt);
                    await GetAllTamanoGranoEnt(master.TamanoGranoEnt);
                    await GetAllLitologiaTexturaEnt(master.LitologiaTexturaEnt);
                    await GetAllZonaMineralizadaEnt(master.ZonaMineralizadaEnt);
                    await GetAllLitologiaInterpretadaEnt(master.LitologiaInterpretadaEnt);
                    await GetAllAlteracionInterpretadaEnt(master.AlteracionInterpretadaEnt);
                    await GetAllHorizonteDescriptorEnt(master.HorizonteDescriptorEnt);
                    await GetAllHorizonteEnt(master.HorizonteEnt);
                    await GetAllTamizEnt(master.Tamiz);
                    await GetAllTipoSuperficieEnt(master.TipoSuperficieEnt);
                    await GetAllMaterialMuestreoEnt(master.MaterialMuestreoEnt);
                    // The sede list saved here comes from the downloaded data, not from the sede
                    // argument, which only supplies the two URI strings.
                    await GetAllSede(master.SedeEnt);
                    await GetAllSistemaMensajes(master.SistemaMensajes);
                    // CreateSondajeLogueo is the only step that takes no downloaded data. It runs
                    // last and only when master is non-null.
                    await CreateSondajeLogueo();
                }
            }
        }

        /// <summary>
        /// Awaits only CreateDatabaseAsync on a new SqliteServiceSondajeLogueoEnt, with no
        /// InsertAll, so this download adds no rows through it.
        /// </summary>
        private async Task CreateSondajeLogueo()
        {
            SqliteServiceSondajeLogueoEnt sqliteServiceSondajeLogueoEnt = new SqliteServiceSondajeLogueoEnt();
            await sqliteServiceSondajeLogueoEnt.CreateDatabaseAsync();
        }

        /// <summary>
        /// Saves master.SedeEnt, second to last in the sequence. The parameter has the same name as
        /// its element type, so inside the body SedeEnt means the list.
        /// </summary>
        private async Task GetAllSede(List<SedeEnt> SedeEnt)
        {
            // A null list is skipped entirely, while an empty list still goes through
            // CreateDatabaseAsync and InsertAll; every helper here behaves the same way.
            if (SedeEnt != null)
            {
                SqliteServiceSedeEnt sqliteServiceSedeEnt = new SqliteServiceSedeEnt();
                // CreateDatabaseAsync is awaited first so that InsertAll starts only after it
                // completes; every helper in this class keeps this order.
                await sqliteServiceSedeEnt.CreateDatabaseAsync();
                await sqliteServiceSedeEnt.InsertAll(SedeEnt);
            }
        }

        /// <summary>
        /// Saves master.MaterialMuestreoEnt; like GetAllSede, the parameter reuses its element
        /// type's name.
        /// </summary>
        private async Task GetAllMaterialMuestreoEnt(List<MaterialMuestreoEnt> MaterialMuestreoEnt)
        {
            if (MaterialMuestreoEnt != null)
            {
                SqliteServiceMaterialMuestreoEnt sqliteServiceMaterialMuestreoEnt = new SqliteServiceMaterialMuestreoEnt();
                await sqliteServiceMaterialMuestreoEnt.CreateDatabaseAsync();
                await sqliteServiceMaterialMuestreoEnt.InsertAll(MaterialMuestreoEnt);
            }
        }

        /// <summary>
        /// Saves master.TipoSuperficieEnt, the step just before the sampling material list in
        /// GetAllMasterTables.
        /// </summary>
        private async Task GetAllTipoSuperficieEnt(List<TipoSuperficieEnt> TipoSuperficieEnt)
        {
            if (TipoSuperficieEnt != null)
            {
                SqliteServiceTipoSuperficieEnt sqliteServiceTipoSuperficieEnt = new SqliteServiceTipoSuperficieEnt();
                await sqliteServiceTipoSuperficieEnt.CreateDatabaseAsync();
                await sqliteServiceTipoSuperficieEnt.InsertAll(TipoSuperficieEnt);
            }
        }

        /// <summary>
        /// Saves the list read from master.Tamiz; the element type is TamizEnt even though that
        /// Maestras property has no Ent suffix.
        /// </summary>
        private async Task GetAllTamizEnt(List<TamizEnt> TamizEnt)
        {
            if (TamizEnt != null)
            {
                SqliteServiceTamizEnt sqliteServiceTamizEnt = new SqliteServiceTamizEnt();
                await sqliteServiceTamizEnt.CreateDatabaseAsync();
                await sqliteServiceTamizEnt.InsertAll(TamizEnt);
            }
        }

        /// <summary>
        /// Saves master.HorizonteEnt, which runs right after GetAllHorizonteDescriptorEnt in the
        /// sequence.
        /// </summary>
        private async Task GetAllHorizonteEnt(List<HorizonteEnt> HorizonteEnt)
        {
            if (HorizonteEnt != null)
            {
                SqliteServiceHorizonteEnt sqliteServiceHorizonteEnt = new SqliteServiceHorizonteEnt();
                await sqliteServiceHorizonteEnt.CreateDatabaseAsync();
                await sqliteServiceHorizonteEnt.InsertAll(HorizonteEnt);
            }
        }

        /// <summary>
        /// Saves master.HorizonteDescriptorEnt with a new SqliteServiceHorizonteDescriptorEnt; no
        /// service instance is reused between calls.
        /// </summary>
        private async Task GetAllHorizonteDescriptorEnt(List<HorizonteDescriptorEnt> HorizonteDescriptorEnt)
        {
            if (HorizonteDescriptorEnt != null)
            {
                SqliteServiceHorizonteDescriptorEnt sqliteServiceHorizonteDescriptorEnt = new SqliteServiceHorizonteDescriptorEnt();
                await sqliteServiceHorizonteDescriptorEnt.CreateDatabaseAsync();
                await sqliteServiceHorizonteDescriptorEnt.InsertAll(HorizonteDescriptorEnt);
            }
        }

        /// <summary>
        /// Saves master.LitologiaInterpretadaEnt, awaited right before the interpreted alteration
        /// list.
        /// </summary>
        private async Task GetAllLitologiaInterpretadaEnt(List<LitologiaInterpretadaEnt> litologiaInterpretadaEnt)
        {
            if (litologiaInterpretadaEnt != null)
            {
                SqliteServiceLitologiaInterpretadaEnt sqliteServiceLitologiaInterpretadaEnt = new SqliteServiceLitologiaInterpretadaEnt();
                await sqliteServiceLitologiaInterpretadaEnt.CreateDatabaseAsync();
                await sqliteServiceLitologiaInterpretadaEnt.InsertAll(litologiaInterpretadaEnt);
            }
        }

        /// <summary>
        /// Saves master.AlteracionInterpretadaEnt. If it throws, the horizon, sieve, surface,
        /// material, sede and message saves and CreateSondajeLogueo do not run.
        /// </summary>
        private async Task GetAllAlteracionInterpretadaEnt(List<AlteracionInterpretadaEnt> alteracionInterpretadaEnt)
        {
            if (alteracionInterpretadaEnt != null)
            {
                SqliteServiceAlteracionInterpretadaEnt sqliteServiceAlteracionInterpretadaEnt = new SqliteServiceAlteracionInterpretadaEnt();
                await sqliteServiceAlteracionInterpretadaEnt.CreateDatabaseAsync();
                await sqliteServiceAlteracionInterpretadaEnt.InsertAll(alteracionInterpretadaEnt);
            }
        }

        /// <summary>
        /// Saves master.ZonaMineralizadaEnt, awaited right after the lithology texture list.
        /// </summary>
        private async Task GetAllZonaMineralizadaEnt(List<ZonaMineralizadaEnt> zonaMineralizadaEnt)
        {
            if (zonaMineralizadaEnt != null)
            {
                SqliteServiceZonaMineralizadaEnt sqliteServiceZonaMineralizadaEnt = new SqliteServiceZonaMineralizadaEnt();
                await sqliteServiceZonaMineralizadaEnt.CreateDatabaseAsync();
                await sqliteServiceZonaMineralizadaEnt.InsertAll(zonaMineralizadaEnt);
            }
        }

        /// <summary>
        /// Saves master.LitologiaTexturaEnt. The list goes to InsertAll as received, with no
        /// filtering or sorting.
        /// </summary>
        private async Task GetAllLitologiaTexturaEnt(List<LitologiaTexturaEnt> listLitologiaTexturaEnt)
        {
            if (listLitologiaTexturaEnt != null)
            {
                SqliteServiceLitologiaTexturaEnt sqliteServiceLitologiaTexturaEnt = new SqliteServiceLitologiaTexturaEnt();
                await sqliteServiceLitologiaTexturaEnt.CreateDatabaseAsync();
                await sqliteServiceLitologiaTexturaEnt.InsertAll(listLitologiaTexturaEnt);
            }
        }

        /// <summary>
        /// Saves master.TamanoGranoEnt, between the lithology environment and texture lists in the
        /// sequence.
        /// </summary>
        private async Task GetAllTamanoGranoEnt(List<TamanoGranoEnt> listTamanoGranoEnt)
        {
            if (listTamanoGranoEnt != null)
            {
                SqliteServiceTamanoGranoEnt sqliteServiceTamanoGranoEnt = new SqliteServiceTamanoGranoEnt();
                await sqliteServiceTamanoGranoEnt.CreateDatabaseAsync();
                await sqliteServiceTamanoGranoEnt.InsertAll(listTamanoGranoEnt);
            }
        }

        /// <summary>
        /// Saves master.LitologiaAmbienteEnt. A null list here skips only this table, and the
        /// sequence moves on to the next helper.
        /// </summary>
        private async Task GetAllLitologiaAmbienteEnt(List<LitologiaAmbienteEnt> listLitologiaAmbienteEnt)
        {
            if (listLitologiaAmbienteEnt != null)
            {
                SqliteServiceLitologiaAmbienteEnt sqliteServiceLitologiaAmbienteEnt = new SqliteServiceLitologiaAmbienteEnt();
                await sqliteServiceLitologiaAmbienteEnt.CreateDatabaseAsync();
                await sqliteServiceLitologiaAmbienteEnt.InsertAll(listLitologiaAmbienteEnt);
            }
        }

        /// <summary>
        /// Saves master.FormacionEnt, awaited after the lithology form list and before the
        /// environment list.
        /// </summary>
        private async Task GetAllFormacionEnt(List<FormacionEnt> listFormacionEnt)
        {
            if (listFormacionEnt != null)
            {
                SqliteServiceFormacionEnt sqliteServiceFormacionEnt = new SqliteServiceFormacionEnt();
                await sqliteServiceFormacionEnt.CreateDatabaseAsync();
                await sqliteServiceFormacionEnt.InsertAll(listFormacionEnt);
            }
        }

        /// <summary>
        /// Saves master.LitologiaFormaEnt, the first of the lithology description helpers, called
        /// right after the drilling company list.
        /// </summary>
        private async Task GetAllLitologiaFormaEnt(List<LitologiaFormaEnt> listLitologiaFormaEnt)
        {
            if (listLitologiaFormaEnt != null)
            {
                SqliteServiceLitologiaFormaEnt sqliteServiceLitologiaFormaEnt = new SqliteServiceLitologiaFormaEnt();
                await sqliteServiceLitologiaFormaEnt.CreateDatabaseAsync();
                await sqliteServiceLitologiaFormaEnt.InsertAll(listLitologiaFormaEnt);
            }
        }

        /// <summary>
        /// Saves master.SistemaUsuarioOpcionesAccionesEnt. It runs before GetAllSistemaOpciones,
        /// and both run after the laboratory method list.
        /// </summary>
        private async Task GetAllSistemaUsuarioOpcionesAcciones(List<SistemaUsuarioOpcionesAccionesEnt> all)
        {
            if (all != null)
            {
                SqliteServiceSistemaUsuarioOpcionesAccionesEnt sqliteServiceSistemaUsuarioOpcionesAccionesEnt = new SqliteServiceSistemaUsuarioOpcionesAccionesEnt();
                await sqliteServiceSistemaUsuarioOpcionesAccionesEnt.CreateDatabaseAsync();
                await sqliteServiceSistemaUsuarioOpcionesAccionesEnt.InsertAll(all);
            }
        }

        /// <summary>
        /// Saves master.SistemaOpcionesEnt through its own SqliteServiceSistemaOpcionesEnt
        /// instance, created fresh on each call.
        /// </summary>
        private async Task GetAllSistemaOpciones(List<SistemaOpcionesEnt> all)
        {
            if (all != null)
            {
                SqliteServiceSistemaOpcionesEnt sqliteServiceSistemaOpcionesEnt = new SqliteServiceSistemaOpcionesEnt();
                await sqliteServiceSistemaOpcionesEnt.CreateDatabaseAsync();
                await sqliteServiceSistemaOpcionesEnt.InsertAll(all);
            }
        }
        /// <summary>
        /// Saves master.SistemaUsuarioEnt. It is awaited first, so a failure here stops every other
        /// save, and it is the only helper that changes the data before inserting it.
        /// </summary>
        private async Task GetAllUsersSystem(List<SistemaUsuarioEnt> users)
        {
            if (users != null)
            {
                // Each vUsuario is trimmed in place, so the Maestras objects themselves change;
                // for example ' user01 ' becomes 'user01'. A null element or a null vUsuario
                // throws NullReferenceException here, before this table is saved.
                foreach (var item in users)
                {
                    item.vUsuario = item.vUsuario.Trim();
                }
                // All trimming finishes before the service is created, so InsertAll receives only
                // trimmed names.
                SqliteServiceSistemaUsuarioEnt sqliteServiceSistemaUsuarioEnt = new SqliteServiceSistemaUsuarioEnt();
                await sqliteServiceSistemaUsuarioEnt.CreateDatabaseAsync();
                await sqliteServiceSistemaUsuarioEnt.InsertAll(users);
            }
        }
        /// <summary>
        /// Saves master.SistemaPrefijoEnt, third in the sequence after users and organizational
        /// values.
        /// </summary>
        private async Task GetAllSistemaPrefijo(List<SistemaPrefijoEnt> allSistemasPrefijo)
        {
            if (allSistemasPrefijo != null)
            {
                SqliteServiceSistemaPrefijoEnt sqliteServiceSistemaPrefijoEnt = new SqliteServiceSistemaPrefijoEnt();
                await sqliteServiceSistemaPrefijoEnt.CreateDatabaseAsync();
                await sqliteServiceSistemaPrefijoEnt.InsertAll(allSistemasPrefijo);
            }
        }

        /// <summary>
        /// Saves the list read from master.SistemaMensajes, a property with no Ent suffix. It is
        /// the last list of downloaded data that gets saved.
        /// </summary>
        private async Task GetAllSistemaMensajes(List<SistemaMensajesEnt> allSistemaMensajes)
        {
            if (allSistemaMensajes != null)
            {
                SqliteServiceSistemaMensajesEnt sqliteServiceSistemaMensajesEnt = new SqliteServiceSistemaMensajesEnt();
                await sqliteServiceSistemaMensajesEnt.CreateDatabaseAsync();
                await sqliteServiceSistemaMensajesEnt.InsertAll(allSistemaMensajes);
            }
        }

        /// <summary>
        /// Saves master.MetodoPreparacionEnt using SqliteServiceMetodoPreparacionEntEnt, the
        /// service type as it is named.
        /// </summary>
        private async Task GetAllMetodoPreparacion(List<MetodoPreparacionEnt> allMetodosPreparacion)
        {
            if (allMetodosPreparacion != null)
            {
                SqliteServiceMetodoPreparacionEntEnt service = new SqliteServiceMetodoPreparacionEntEnt();
                await service.CreateDatabaseAsync();
                await service.InsertAll(allMetodosPreparacion);
            }
        }

        /// <summary>
        /// Saves master.ConjuntoAnalisisEnt. The related ConjuntoAnalisisMetodoEnt list is saved by
        /// a separate helper three steps later.
        /// </summary>
        private async Task GetAllConjuntoAnalisis(List<ConjuntoAnalisisEnt> allConjuntoAnalisis)
        {
            if (allConjuntoAnalisis != null)
            {
                SqliteServiceConjuntoAnalisisEnt service = new SqliteServiceConjuntoAnalisisEnt();
                await service.CreateDatabaseAsync();
                await service.InsertAll(allConjuntoAnalisis);
            }
        }

        /// <summary>
        /// Saves master.LaboratorioEnt, awaited fourth, right after the prefix list.
        /// </summary>
        private async Task GetAllLaboratorio(List<LaboratorioEnt> allLboratios)
        {
            if (allLboratios != null)
            {
                SqliteServiceLaboratorioEnt sqliteService = new SqliteServiceLaboratorioEnt();
                await sqliteService.CreateDatabaseAsync();
                await sqliteService.InsertAll(allLboratios);
            }
        }

        /// <summary>
        /// Saves master.TipoMuestreoEnt, between the analysis set and prospect lists.
        /// </summary>
        private async Task GetAllTipoMuestreo(List<TipoMuestreoEnt> allTiposMuestreos)
        {
            if (allTiposMuestreos != null)
            {
                SqliteServiceTipoMuestreoEnt sqliteServiceTipoMuestreoEnt = new SqliteServiceTipoMuestreoEnt();
                await sqliteServiceTipoMuestreoEnt.CreateDatabaseAsync();
                await sqliteServiceTipoMuestreoEnt.InsertAll(allTiposMuestreos);
            }
        }

        /// <summary>
        /// Saves master.ProspectoEnt. Like the other helpers, it completes once InsertAll completes
        /// and returns no count or status.
        /// </summary>
        private async Task GetAllProspecto(List<ProspectoEnt> allProspectos)
        {
            if (allProspectos != null)
            {
                SqliteServiceProspectoEnt sqliteServiceProspectoEnt = new SqliteServiceProspectoEnt();
                await sqliteServiceProspectoEnt.CreateDatabaseAsync();
                await sqliteServiceProspectoEnt.InsertAll(allProspectos);
            }
        }

        /// <summary>
        /// Saves master.SistemaUsuarioValorOrganizacionalEnt through
        /// SqliteServiceValorOrganizacionalEnt, second in the sequence after users.
        /// </summary>
        private async Task GetAllValorOrganizacional(List<SistemaUsuarioValorOrganizacionalEnt> allValor)
        {
            if (allValor != null)
            {
                SqliteServiceValorOrganizacionalEnt sqliteValorOrganizacional = new SqliteServiceValorOrganizacionalEnt();
                await sqliteValorOrganizacional.CreateDatabaseAsync();
                await sqliteValorOrganizacional.InsertAll(allValor);
            }
        }

        /// <summary>
        /// Saves master.ProyectoEnt. The project datum and project zone lists are handled by
        /// separate helpers that run later.
        /// </summary>
        private async Task GetAllProyectos(List<ProyectoEnt> allProyectos)
        {
            if (allProyectos != null)
            {
                SqliteServiceProyectoEnt sqliteProyectos = new SqliteServiceProyectoEnt();
                await sqliteProyectos.CreateDatabaseAsync();
                await sqliteProyectos.InsertAll(allProyectos);
            }
        }

        /// <summary>
        /// Saves master.SubTipoMuestraEnt, awaited immediately before GetAllTipoMuestra.
        /// </summary>
        private async Task GetAllsubTipoMuestra(List<SubTipoMuestraEnt> allSubTipos)
        {
            if (allSubTipos != null)
            {
                SqliteServiceSubTipoMuestraEnt sqliteService = new SqliteServiceSubTipoMuestraEnt();
                await sqliteService.CreateDatabaseAsync();
                await sqliteService.InsertAll(allSubTipos);
            }
        }

        /// <summary>
        /// Saves master.TipoMuestraEnt, right after the sample subtypes.
        /// </summary>
        private async Task GetAllTipoMuestra(List<TipoMuestraEnt> allMuestras)
        {
            if (allMuestras != null)
            {
                SqliteServiceTipoMuestraEnt sqliteService = new SqliteServiceTipoMuestraEnt();
                await sqliteService.CreateDatabaseAsync();
                await sqliteService.InsertAll(allMuestras);
            }
        }

        /// <summary>
        /// Saves master.ConjuntoAnalisisMetodoEnt, awaited after the prospect list and before the
        /// projects.
        /// </summary>
        private async Task GetAllConjuntoAnalisisMetodo(List<ConjuntoAnalisisMetodoEnt> allMetodos)
        {
            if (allMetodos != null)
            {
                SqliteServiceConjuntoAnalisisMetodoEnt sqliteService = new SqliteServiceConjuntoAnalisisMetodoEnt();
                await sqliteService.CreateDatabaseAsync();
                await sqliteService.InsertAll(allMetodos);
            }
        }

        /// <summary>
        /// Saves master.LitologiaEnt, the first of three lithology helpers run back to back: type,
        /// subtype, then composition.
        /// </summary>
        private async Task GetAllLitologia(List<LitologiaEnt> allLitologias)
        {
            if (allLitologias != null)
            {
                SqliteServiceLitologiaEnt sqliteService = new SqliteServiceLitologiaEnt();
                await sqliteService.CreateDatabaseAsync();
                await sqliteService.InsertAll(allLitologias);
            }
        }

        /// <summary>
        /// Saves master.LitologiaSubtipoEnt, right after the lithology list.
        /// </summary>
        private async Task GetAllLitologiaSubtipo(List<LitologiaSubtipoEnt> allLitologiasSub)
        {
            if (allLitologiasSub != null)
            {
                SqliteServiceLitologiaSubtipoEnt sqliteService = new SqliteServiceLitologiaSubtipoEnt();
                await sqliteService.CreateDatabaseAsync();
                await sqliteService.InsertAll(allLitologiasSub);
            }
        }

        /// <summary>
        /// Saves master.LitologiaComposicionEnt, the third of the back-to-back lithology helpers.
        /// </summary>
        private async Task GetAllLitologiaComposicion(List<LitologiaComposicionEnt> allLitologiasComp)
        {
            if (allLitologiasComp != null)
            {
                SqliteServiceLitologiaComposicionEnt sqliteService = new SqliteServiceLitologiaComposicionEnt();
                await sqliteService.CreateDatabaseAsync();
                await sqliteService.InsertAll(allLitologiasComp);
            }
        }

        /// <summary>
        /// Saves master.MetodoMuestreoEnt, the last helper awaited before the run of Gett-named
        /// helpers.
        /// </summary>
        private async Task GetAllMetodoMuestreo(List<MetodoMuestreoEnt> allMetodoMuestreo)
        {
            if (allMetodoMuestreo != null)
            {
                SqliteServiceMetodoMuestreoEnt sqliteService = new SqliteServiceMetodoMuestreoEnt();
                await sqliteService.CreateDatabaseAsync();
                await sqliteService.InsertAll(allMetodoMuestreo);
            }
        }

        /// <summary>
        /// Saves master.AlteracionEnt. This helper and the alteration, mineral, structure, fill and
        /// breccia helpers after it follow the same null-check, create, insert pattern.
        /// </summary>
        private async Task GettAllAlteracion(List<AlteracionEnt> allAlterations)
        {
            if (allAlterations != null)
            {
                SqliteServiceAlteracionEnt service = new SqliteServiceAlteracionEnt();
                await service.CreateDatabaseAsync();
                await service.InsertAll(allAlterations);
            }
        }

        /// <summary>
        /// Saves master.AlteracionIntensidadEnt, right after the alteration list.
        /// </summary>
        private async Task GettAllAlteracionIntensidad(List<AlteracionIntensidadEnt> allAlterationsInt)
        {
            if (allAlterationsInt != null)
            {
                SqliteServiceAlteracionIntensidadEnt service = new SqliteServiceAlteracionIntensidadEnt();
                await service.CreateDatabaseAsync();
                await service.InsertAll(allAlterationsInt);
            }
        }

        /// <summary>
        /// Saves master.AlteracionEstiloEnt, completing the three alteration helpers.
        /// </summary>
        private async Task GettAllAlteracionEstilo(List<AlteracionEstiloEnt> allAlterationsEst)
        {
            if (allAlterationsEst != null)
            {
                SqliteServiceAlteracionEstiloEnt service = new SqliteServiceAlteracionEstiloEnt();
                await service.CreateDatabaseAsync();
                await service.InsertAll(allAlterationsEst);
            }
        }

        /// <summary>
        /// Saves master.MineralEnt through a new SqliteServiceMineralEnt.
        /// </summary>
        private async Task GettAllMineral(List<MineralEnt> allMinerals)
        {
            if (allMinerals != null)
            {
                SqliteServiceMineralEnt service = new SqliteServiceMineralEnt();
                await service.CreateDatabaseAsync();
                await service.InsertAll(allMinerals);
            }
        }

        /// <summary>
        /// Saves master.MineralEstiloEnt, awaited right after the minerals.
        /// </summary>
        private async Task GettAllMineralEstilo(List<MineralEstiloEnt> allMineralsEst)
        {
            if (allMineralsEst != null)
            {
                SqliteServiceMineralEstiloEnt service = new SqliteServiceMineralEstiloEnt();
                await service.CreateDatabaseAsync();
                await service.InsertAll(allMineralsEst);
            }
        }

        /// <summary>
        /// Saves master.EstructuraEnt, before the fill type list.
        /// </summary>
        private async Task GettAllEstructura(List<EstructuraEnt> allEstrucs)
        {
            if (allEstrucs != null)
            {
                SqliteServiceEstructuraEnt service = new SqliteServiceEstructuraEnt();
                await service.CreateDatabaseAsync();
                await service.InsertAll(allEstrucs);
            }
        }

        /// <summary>
        /// Saves master.TipoRellenoEnt, right after the structures.
        /// </summary>
        private async Task GettAllTipoRelleno(List<TipoRellenoEnt> allTiposRelleno)
        {
            if (allTiposRelleno != null)
            {
                SqliteServiceTipoRellenoEnt service = new SqliteServiceTipoRellenoEnt();
                await service.CreateDatabaseAsync();
                await service.InsertAll(allTiposRelleno);
            }
        }

        /// <summary>
        /// Saves master.ComposicionBrechaEnt, awaited before the breccia texture list.
        /// </summary>
        private async Task GettAllComposicionBrecha(List<ComposicionBrechaEnt> allCompBrecha)
        {
            if (allCompBrecha != null)
            {
                SqliteServiceComposicionBrechaEnt service = new SqliteServiceComposicionBrechaEnt();
                await service.CreateDatabaseAsync();
                await service.InsertAll(allCompBrecha);
            }
        }

        /// <summary>
        /// Saves master.TexturaBrechaEnt, right after the breccia composition.
        /// </summary>
        private async Task GettAllTexturaBrecha(List<TexturaBrechaEnt> allTextBrecha)
        {
            if (allTextBrecha != null)
            {
                SqliteServiceTexturaBrechaEnt service = new SqliteServiceTexturaBrechaEnt();
                await service.CreateDatabaseAsync();
                await service.InsertAll(allTextBrecha);
            }
        }

        /// <summary>
        /// Saves master.ProyectoDatumEnt, awaited before the DatumEnt list itself.
        /// </summary>
        private async Task GettAllProyectoDatum(List<ProyectoDatumEnt> allProyectoDatum)
        {
            if (allProyectoDatum != null)
            {
                SqliteServiceProyectoDatumEnt sqliteService = new SqliteServiceProyectoDatumEnt();
                await sqliteService.CreateDatabaseAsync();
                await sqliteService.InsertAll(allProyectoDatum);
            }
        }

        /// <summary>
        /// Saves master.DatumEnt, right after the project datum list.
        /// </summary>
        private async Task GettAllDatum(List<DatumEnt> allDatum)
        {
            if (allDatum != null)
            {
                SqliteServiceDatumEnt sqliteService = new SqliteServiceDatumEnt();
                await sqliteService.CreateDatabaseAsync();
                await sqliteService.InsertAll(allDatum);
            }
        }

        /// <summary>
        /// Saves master.NivelEnt, awaited before the LaborEnt list.
        /// </summary>
        private async Task GettAllNivel(List<NivelEnt> allNivel)
        {
            if (allNivel != null)
            {
                SqliteServiceNivelEnt sqliteService = new SqliteServiceNivelEnt();
                await sqliteService.CreateDatabaseAsync();
                await sqliteService.InsertAll(allNivel);
            }
        }

        /// <summary>
        /// Saves master.LaborEnt, right after the level list.
        /// </summary>
        private async Task GettAllLabor(List<LaborEnt> allLabor)
        {
            if (allLabor != null)
            {
                SqliteServiceLaborEnt sqliteService = new SqliteServiceLaborEnt();
                await sqliteService.CreateDatabaseAsync();
                await sqliteService.InsertAll(allLabor);
            }
        }

        /// <summary>
        /// Saves master.MetodoCalculoEnt, awaited before the cut list.
        /// </summary>
        private async Task GettAllMetodoCalculo(List<MetodoCalculoEnt> allMetodosCalc)
        {
            if (allMetodosCalc != null)
            {
                SqliteServiceMetodoCalculoEnt sqliteService = new SqliteServiceMetodoCalculoEnt();
                await sqliteService.CreateDatabaseAsync();
                await sqliteService.InsertAll(allMetodosCalc);
            }
        }

        /// <summary>
        /// Saves master.CorteEnt, between the calculation method and laboratory method lists.
        /// </summary>
        private async Task GettAllCortes(List<CorteEnt> allCortes)
        {
            if (allCortes != null)
            {
                SqliteServiceCorteEnt sqliteService = new SqliteServiceCorteEnt();
                await sqliteService.CreateDatabaseAsync();
                await sqliteService.InsertAll(allCortes);
            }
        }

        /// <summary>
        /// Saves master.MetodoLaboratorioEnt. It is followed by the two system option helpers.
        /// </summary>
        private async Task GettAllMetodoLaboratorio(List<MetodoLaboratorioEnt> allMetodosLab)
        {
            if (allMetodosLab != null)
            {
                SqliteServiceMetodoLaboratorioEnt sqliteService = new SqliteServiceMetodoLaboratorioEnt();
                await sqliteService.CreateDatabaseAsync();
                await sqliteService.InsertAll(allMetodosLab);
            }
        }

        /// <summary>
        /// Saves master.ZonaProyectoEnt, awaited after the system options and before the drilling
        /// companies.
        /// </summary>
        private async Task GetAllZonaProyecto(List<ZonaProyectoEnt> allZonaProyectos)
        {
            if (allZonaProyectos != null)
            {
                SqliteServiceZonaProyectoEnt sqliteService = new SqliteServiceZonaProyectoEnt();
                await sqliteService.CreateDatabaseAsync();
                await sqliteService.InsertAll(allZonaProyectos);
            }
        }

        /// <summary>
        /// Saves master.CompaniaPerforadoraEnt, awaited just before the lithology form list.
        /// </summary>
        private async Task GetAllCompaniaPerforadora(List<CompaniaPerforadoraEnt> allCompaniaPerforadora)
        {
            if (allCompaniaPerforadora != null)
            {
                SqliteServiceCompaniaPerforadoraEnt sqliteService = new SqliteServiceCompaniaPerforadoraEnt();
                await sqliteService.CreateDatabaseAsync();
                await sqliteService.InsertAll(allCompaniaPerforadora);
            }
        }
    }
}
