/*
 * Writes an A3 log sheet PDF with iTextSharp from a list of dynamic rows, and offers Android
 * helpers to find and open the file it produces. ExportarHojaLogueoPDF reads the first row into a
 * ten-column summary block. It then gathers the coded lithology, alteration, mineral and structure
 * values of every row into legend tables through AgregarTablaDatos, and finally writes a log table
 * with one line per row: 17 fixed columns plus one per Leyes column. The nested _events handler
 * shares the row list, the element count and the Leyes column names with that method. At every
 * page end it draws the title header, and from page two on it also draws a copy of the column
 * headings. AbrirArchivo and GetFilePath resolve the same storage root the export writes to, so an
 * exported file is found there by passing an empty directorio.
 */
using iTextSharp.text;
using iTextSharp.text.pdf;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Dynamic;
using System.Threading.Tasks;
using DrameVia.Services.Resources;
using Xamarin.Forms;
using DrameVia.Common;
using Color = iTextSharp.text.BaseColor;

namespace DrameVia.Helpers
{
    /// <summary>
    /// Keeps no per-export state. Each call to ExportarHojaLogueoPDF builds its own Document,
    /// PdfWriter, FileStream and _events handler, and the path helpers work out the storage root
    /// again on every call, so nothing carries over from one export to the next.
    /// </summary>
    public class PdfiTextSharp
    {
        /// <summary>
        /// Resolved once in the constructor. The page handler does not read this field; it resolves
        /// IResourceService again on its own when it loads the logo for each page.
        /// </summary>
        private readonly IResourceService resourceService;

        public PdfiTextSharp()
        {
            // DependencyService.Get returns the implementation registered for IResourceService on
            // the running platform, so that registration must be in place before this helper is
            // created.
            resourceService = DependencyService.Get<IResourceService>();
        }

        #region HOJALOGUEO

        /// <summary>
        /// Writes fileName into the storage root as an A3 log sheet. listaDatos holds one
        /// ExpandoObject per row, read through IDictionary&lt;string, object&gt;. The first row
        /// feeds the summary block and defines the column keys, so it must exist, and every row
        /// must carry each key looked up by name or the indexer throws KeyNotFoundException.
        /// iNroElementos sets the number of Leyes columns, 0 to 7. There is no await, so the whole
        /// file is written before the task is returned.
        /// </summary>
        public async Task ExportarHojaLogueoPDF(List<ExpandoObject> listaDatos, string vMinaProy, int iNroElementos, string fileName)
        {
            // Root folder for the output. The same branch appears in AbrirArchivo and GetFilePath,
            // and all three must stay alike so the file written here is the one those helpers look
            // for.
            string root = null;

            //For Android
            if (Android.OS.Environment.IsExternalStorageEmulated)
            {
                // When external storage is emulated, the file goes to the root of that storage;
                // otherwise it goes to the MyDocuments special folder.
                root = Android.OS.Environment.ExternalStorageDirectory.ToString();
            }
            else
                root = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);

            // CreateDirectory also creates any missing parent folders, so the FileStream opened
            // below does not fail because the root is missing.
            if (!Directory.Exists(root))
            {
                Directory.CreateDirectory(root);
            }

            //Get orinal PDF path and create

            //Esta Ruta obtiene el directorio origen donde se van a crear los pdfs

            string UrlDestino = Path.Combine(root, fileName);

            // Any earlier file with the same name is removed first, so each run starts from an
            // empty file at UrlDestino.
            if (File.Exists(UrlDestino))
            {
                File.Delete(UrlDestino);
            }


            // The stream is handed to PdfWriter below and closed by hand at the end of the method,
            // after the document and the writer.
            FileStream fs = new FileStream(UrlDestino, FileMode.Create);
            // A3 page with margins of 20 left, 20 right, 70 top and 20 bottom, in points. The top
            // margin of 70 leaves room on page one for the header that _events draws 36 points
            // below the page top. From the first page end on, the handler raises the top margin to
            // 151.9 so later pages also have room for the repeated column headings.
            Document document = new Document(
            PageSize.A3, 20, 20, 70, 20);

            // The handler receives the same row list, header text and element count that drive the
            // log table, so its repeated headings match the table body. Its listaLeyes is filled
            // in further down, once the Leyes column names have been collected from the first row.
            _events eventHandler = new _events
            {
                listaDatos = listaDatos,
                vMinaProy = vMinaProy,
                iNroElementos = iNroElementos
            };


            // The page event is attached before document.Open, so OnEndPage runs for page one as
            // well as for every later page, including the last one when the document is closed.
            PdfWriter writer = PdfWriter.GetInstance(document, fs);
            writer.PageEvent = eventHandler;

            // Title and creator are document metadata, which iText accepts only before Open is
            // called.
            document.AddTitle(Idiomas.TitHojaLogueo);

            // Variables.CurrentUsuario must already be set here, because its vUsuario becomes the
            // creator field of the PDF.
            document.AddCreator(Variables.CurrentUsuario.vUsuario);
            // From here on only content elements can be added. Each Add may fill one or more
            // pages, and every page that ends fires OnEndPage.
            document.Open();

            // Size 9 is used for labels and headings, and size 8 for plain values in the log
            // table. Style 0 is normal weight.
            var font11Normal = new iTextSharp.text.Font(0, 9, 0, Color.Black);
            var fontEtiquetas = new iTextSharp.text.Font(0, 8, 0, Color.Black);

            // ExpandoObject implements IDictionary<string, object>, which allows lookup by key
            // string. This first instance is only a placeholder and is replaced by listaDatos[0]
            // below before any read.
            IDictionary<string, object> dictionaryExpan = new ExpandoObject();

            // Scratch reference reused for every heading cell and value cell of the log table
            // further down.
            PdfPCell cell = new PdfPCell();
            // Summary block with ten columns, laid out as five label and value pairs per row.
            PdfPTable table1 = new PdfPTable(10);

            table1.WidthPercentage = 100;
            // Relative widths summing to 100, with label columns alternating with the wider value
            // columns.
            int[] widthTAblas = new int[] { 9, 13, 10, 12, 7, 12, 9, 13, 9, 6 };

            table1.SetWidths(widthTAblas);

            // This default affects only cells added as bare phrases. Every cell below is an
            // explicit PdfPCell with BorderWidth 0, so the whole block is borderless either way.
            table1.DefaultCell.Border = iTextSharp.text.Rectangle.NO_BORDER;

            //Fila 1

            var lblSondaje = new Phrase(String.Format("{0}:", Idiomas.TitSondaje.ToUpper()), font11Normal);
            // Each label is the localized title in upper case with a colon appended.
            var lblProfundidad = new Phrase(String.Format("{0}:", Idiomas.TitProfundidad.ToUpper()), font11Normal);
            var lblEste = new Phrase(String.Format("{0}:", Idiomas.TitEste.ToUpper()), font11Normal);
            var lblAzimuth = new Phrase(String.Format("{0}:", Idiomas.TitAzimuth.ToUpper()), font11Normal);

            var lblTipo = new Phrase(String.Format("{0}:", Idiomas.TitTipo.ToUpper()), font11Normal);
            var lblObjetivo = new Phrase(String.Format("{0}:", Idiomas.TitObjetivo.ToUpper()), font11Normal);
            var lblImpacto = new Phrase(String.Format("{0}:", Idiomas.TitImpacto.ToUpper()), font11Normal);

            var lblNorte = new Phrase(String.Format("{0}:", Idiomas.TitNorte.ToUpper()), font11Normal);
            var lblInclinacion = new Phrase(String.Format("{0}:", Idiomas.TitInclinacion.ToUpper()), font11Normal);
            var lblDiametro = new Phrase(String.Format("{0}:", Idiomas.TitDiametro.ToUpper()), font11Normal);
            var lblFecha = new Phrase(String.Format("{0}:", Idiomas.TitFecha.ToUpper()), font11Normal);
            var lblGeologo = new Phrase(String.Format("{0}:", Idiomas.TitGeologo.ToUpper()), font11Normal);

            var lblCota = new Phrase(String.Format("{0}:", Idiomas.TitCota.ToUpper()), font11Normal);
            var lblDatum = new Phrase(String.Format("{0}:", Idiomas.TitDatum.ToUpper()), font11Normal);


            // The summary block comes from the first row only, so listaDatos must hold at least
            // one element or this index throws ArgumentOutOfRangeException.
            dictionaryExpan = listaDatos[0];

            // Each value is the ToString of its key's value. A null value throws
            // NullReferenceException and a missing key throws KeyNotFoundException, so the first
            // row must carry every key named here.
            var vSondaje = new Phrase(dictionaryExpan["vSondaje"].ToString(), font11Normal);
            var fProfundidad = new Phrase(dictionaryExpan["fProfundidad"].ToString(), font11Normal);
            var fEste = new Phrase(dictionaryExpan["fEste"].ToString(), font11Normal);
            var Azimuth = new Phrase(dictionaryExpan["Azimuth"].ToString(), font11Normal);
            var TipoCaracteristica = new Phrase(dictionaryExpan["TipoCaracteristica"].ToString(), font11Normal);
            var Objetivo = new Phrase(dictionaryExpan["Objetivo"].ToString(), font11Normal);
            // Blank value placed under the Impacto label. The row's Dip value is shown under the
            // Inclinacion label instead, through DipExpan.
            var Dip = new Phrase(string.Empty, font11Normal);
            var fNorte = new Phrase(dictionaryExpan["fNorte"].ToString(), font11Normal);
            var DipExpan = new Phrase(dictionaryExpan["Dip"].ToString(), font11Normal);
            var Diametro = new Phrase(dictionaryExpan["Diametro"].ToString(), font11Normal);
            // The stored date text is parsed with the current culture and printed again as a short
            // date. Text that does not parse throws FormatException and stops the export before
            // anything is written.
            var dFechaInicio = new Phrase(DateTime.Parse(dictionaryExpan["dFechaInicio"].ToString()).ToShortDateString(), font11Normal);
            var Geologo = new Phrase(dictionaryExpan["Geologo"].ToString(), font11Normal);
            var vCota = new Phrase(dictionaryExpan["fCota"].ToString(), font11Normal);
            var Datum = new Phrase(dictionaryExpan["Datum"].ToString(), font11Normal);

            // Cells fill table1 from left to right, ten per row, so the order of the AddCell calls
            // sets the layout. The first row is Sondaje, Profundidad, Este, Azimuth and Tipo. The
            // second row is Objetivo, Impacto, Norte, Inclinacion and Diametro. The third row is
            // Fecha, Geologo, Cota and Datum. HorizontalAlignment 0 is left alignment.
            PdfPCell pdfPFiller = new PdfPCell(lblSondaje);

            pdfPFiller.HorizontalAlignment = 0;
            pdfPFiller.BorderWidth = 0;

            // add a cell to table
            table1.AddCell(pdfPFiller);

            pdfPFiller = new PdfPCell(vSondaje);
            pdfPFiller.HorizontalAlignment = 0;
            pdfPFiller.BorderWidth = 0;

            table1.AddCell(pdfPFiller);

            pdfPFiller = new PdfPCell(lblProfundidad);
            pdfPFiller.HorizontalAlignment = 0;
            pdfPFiller.BorderWidth = 0;

            table1.AddCell(pdfPFiller);

            pdfPFiller = new PdfPCell(fProfundidad);

            pdfPFiller.HorizontalAlignment = 0;
            pdfPFiller.BorderWidth = 0;

            table1.AddCell(pdfPFiller);

            pdfPFiller = new PdfPCell(lblEste);

            pdfPFiller.HorizontalAlignment = 0;
            pdfPFiller.BorderWidth = 0;

            table1.AddCell(pdfPFiller);

            pdfPFiller = new PdfPCell(fEste);

            pdfPFiller.HorizontalAlignment = 0;
            pdfPFiller.BorderWidth = 0;

            table1.AddCell(pdfPFiller);

            pdfPFiller = new PdfPCell(lblAzimuth);

            pdfPFiller.HorizontalAlignment = 0;
            pdfPFiller.BorderWidth = 0;


            table1.AddCell(pdfPFiller);

            pdfPFiller = new PdfPCell(Azimuth);

            pdfPFiller.BorderWidth = 0;
            pdfPFiller.HorizontalAlignment = 0;

            table1.AddCell(pdfPFiller);

            pdfPFiller = new PdfPCell(lblTipo);
            pdfPFiller.HorizontalAlignment = 0;
            pdfPFiller.BorderWidth = 0;

            table1.AddCell(pdfPFiller);

            pdfPFiller = new PdfPCell(TipoCaracteristica);
            pdfPFiller.BorderWidth = 0;
            pdfPFiller.HorizontalAlignment = 0;

            table1.AddCell(pdfPFiller);

            // The second row starts here with the Objetivo pair, after the ten cells of the first
            // row.
            pdfPFiller = new PdfPCell(lblObjetivo);

            pdfPFiller.HorizontalAlignment = 0;
            pdfPFiller.BorderWidth = 0;

            table1.AddCell(pdfPFiller);

            pdfPFiller = new PdfPCell(Objetivo);

            pdfPFiller.HorizontalAlignment = 0;
            pdfPFiller.BorderWidth = 0;

            table1.AddCell(pdfPFiller);

            // Impacto label, paired with the blank Dip phrase rather than with a row value.
            pdfPFiller = new PdfPCell(lblImpacto);

            pdfPFiller.HorizontalAlignment = 0;
            pdfPFiller.BorderWidth = 0;

            table1.AddCell(pdfPFiller);

            pdfPFiller = new PdfPCell(Dip);

            pdfPFiller.HorizontalAlignment = 0;
            pdfPFiller.BorderWidth = 0;

            table1.AddCell(pdfPFiller);

            pdfPFiller = new PdfPCell(lblNorte);

            pdfPFiller.HorizontalAlignment = 0;
            pdfPFiller.BorderWidth = 0;

            table1.AddCell(pdfPFiller);

            pdfPFiller = new PdfPCell(fNorte);

            pdfPFiller.HorizontalAlignment = 0;
            pdfPFiller.BorderWidth = 0;

            table1.AddCell(pdfPFiller);

            pdfPFiller = new PdfPCell(lblInclinacion);
            pdfPFiller.HorizontalAlignment = 0;
            pdfPFiller.BorderWidth = 0;

            table1.AddCell(pdfPFiller);

            // The Inclinacion value is the row's Dip key.
            pdfPFiller = new PdfPCell(DipExpan);

            pdfPFiller.BorderWidth = 0;
            pdfPFiller.HorizontalAlignment = 0;


            table1.AddCell(pdfPFiller);

            pdfPFiller = new PdfPCell(lblDiametro);

            pdfPFiller.HorizontalAlignment = 0;
            pdfPFiller.BorderWidth = 0;


            table1.AddCell(pdfPFiller);

            pdfPFiller = new PdfPCell(Diametro);

            pdfPFiller.BorderWidth = 0;
            pdfPFiller.HorizontalAlignment = 0;

            table1.AddCell(pdfPFiller);

            // The third row starts here with the start-date pair.
            pdfPFiller = new PdfPCell(lblFecha);

            pdfPFiller.HorizontalAlignment = 0;
            pdfPFiller.BorderWidth = 0;

            table1.AddCell(pdfPFiller);

            pdfPFiller = new PdfPCell(dFechaInicio);

            pdfPFiller.HorizontalAlignment = 0;
            pdfPFiller.BorderWidth = 0;


            table1.AddCell(pdfPFiller);

            pdfPFiller = new PdfPCell(lblGeologo);

            pdfPFiller.HorizontalAlignment = 0;
            pdfPFiller.BorderWidth = 0;

            table1.AddCell(pdfPFiller);

            pdfPFiller = new PdfPCell(Geologo);

            pdfPFiller.HorizontalAlignment = 0;
            pdfPFiller.BorderWidth = 0;

            table1.AddCell(pdfPFiller);

            pdfPFiller = new PdfPCell(lblCota);

            pdfPFiller.HorizontalAlignment = 0;
            pdfPFiller.BorderWidth = 0;

            table1.AddCell(pdfPFiller);

            pdfPFiller = new PdfPCell(vCota);

            pdfPFiller.HorizontalAlignment = 0;
            pdfPFiller.BorderWidth = 0;

            table1.AddCell(pdfPFiller);

            pdfPFiller = new PdfPCell(lblDatum);
            pdfPFiller.HorizontalAlignment = 0;
            pdfPFiller.BorderWidth = 0;

            table1.AddCell(pdfPFiller);

            pdfPFiller = new PdfPCell(Datum);

            pdfPFiller.BorderWidth = 0;
            pdfPFiller.HorizontalAlignment = 0;

            table1.AddCell(pdfPFiller);

            // Two blank cells bring the third row to ten cells. iText lays out only complete rows,
            // so without these two cells the Fecha, Geologo, Cota and Datum pairs would not
            // appear.
            pdfPFiller = new PdfPCell();

            pdfPFiller.HorizontalAlignment = 0;
            pdfPFiller.BorderWidth = 0;


            table1.AddCell(pdfPFiller);

            pdfPFiller = new PdfPCell();

            pdfPFiller.BorderWidth = 0;
            pdfPFiller.HorizontalAlignment = 0;

            table1.AddCell(pdfPFiller);

            // Ten points of space separate the summary block from the first legend table.
            table1.SpacingAfter = 10;

            document.Add(table1);



            // Always true once listaDatos[0] above has succeeded. This block collects legend
            // entries from every row.
            if (listaDatos.Count > 0)
            {
                // One list per legend table. Each Item pairs a color code (vColor), an
                // abbreviation (vValor) and a description, plus a sort key (iOrden).
                var ListaLitologia = new List<Item>();
                var ListaAlteracion = new List<Item>();
                var ListaMineral = new List<Item>();
                var ListaEstructura = new List<Item>();

                for (int k = 0; k < listaDatos.Count; k++)
                {
                    // Every row contributes entries. Repeats across rows are dropped later in
                    // AgregarTablaDatos, not here.
                    dictionaryExpan = listaDatos[k];

                    // An entry is added only when its description is present and not empty. Its
                    // color comes from the code column of the same group (here Tipo), and its text
                    // from the matching Abrev column.
                    if (dictionaryExpan["DescLitologia"] != null && !string.IsNullOrEmpty(dictionaryExpan["DescLitologia"].ToString()))
                    {
                        // After sorting, lithology entries appear in this order: SubTipo 1,
                        // Composicion 2, Forma 3, Textura 4 and Tipo 5. Tipo entries are therefore
                        // listed last even though they are collected first.
                        ListaLitologia.Add(new Item
                        {
                            vColor = dictionaryExpan["Tipo"].ToString(),
                            vValor = dictionaryExpan["AbrevLitologia"].ToString(),
                            vDescripcion = dictionaryExpan["DescLitologia"].ToString(),
                            iOrden = 5
                        });
                    }
                    if (dictionaryExpan["DescSubtipoLitologia"] != null && !string.IsNullOrEmpty(dictionaryExpan["DescSubtipoLitologia"].ToString()))
                    {
                        ListaLitologia.Add(new Item
                        {
                            vColor = dictionaryExpan["SubTipo"].ToString(),
                            vValor = dictionaryExpan["AbrevSubtipo"].ToString(),
                            vDescripcion = dictionaryExpan["DescSubtipoLitologia"].ToString(),
                            iOrden = 1
                        });
                    }
                    if (dictionaryExpan["DescComposicion"] != null && !string.IsNullOrEmpty(dictionaryExpan["DescComposicion"].ToString()))
                    {
                        ListaLitologia.Add(new Item
                        {
                            vColor = dictionaryExpan["Composicion"].ToString(),
                            vValor = dictionaryExpan["AbrevComposicion"].ToString(),
                            vDescripcion = dictionaryExpan["DescComposicion"].ToString(),
                            iOrden = 2
                        });
                    }
                    if (dictionaryExpan["DescForma"] != null && !string.IsNullOrEmpty(dictionaryExpan["DescForma"].ToString()))
                    {
                        ListaLitologia.Add(new Item
                        {
                            vColor = dictionaryExpan["Forma"].ToString(),
                            vValor = dictionaryExpan["AbrevForma"].ToString(),
                            vDescripcion = dictionaryExpan["DescForma"].ToString(),
                            iOrden = 3
                        });
                    }
                    if (dictionaryExpan["DescTextura"] != null && !string.IsNullOrEmpty(dictionaryExpan["DescTextura"].ToString()))
                    {
                        ListaLitologia.Add(new Item
                        {
                            vColor = dictionaryExpan["Textura"].ToString(),
                            vValor = dictionaryExpan["AbrevTextura"].ToString(),
                            vDescripcion = dictionaryExpan["DescTextura"].ToString(),
                            iOrden = 4
                        });
                    }

                    // Alteration entries sort as Alteracion 1, Intensidad 2, then Estilo 3.
                    if (dictionaryExpan["DescAlteracion"] != null && !string.IsNullOrEmpty(dictionaryExpan["DescAlteracion"].ToString()))
                    {
                        ListaAlteracion.Add(new Item
                        {
                            vColor = dictionaryExpan["Alteracion"].ToString(),
                            vValor = dictionaryExpan["AbrevAlteracion"].ToString(),
                            vDescripcion = dictionaryExpan["DescAlteracion"].ToString(),
                            iOrden = 1
                        });
                    }
                    if (dictionaryExpan["DescIntensidad"] != null && !string.IsNullOrEmpty(dictionaryExpan["DescIntensidad"].ToString()))
                    {
                        ListaAlteracion.Add(new Item
                        {
                            vColor = dictionaryExpan["Intensidad"].ToString(),
                            vValor = dictionaryExpan["AbrevIntensidad"].ToString(),
                            vDescripcion = dictionaryExpan["DescIntensidad"].ToString(),
                            iOrden = 2
                        });
                    }
                    if (dictionaryExpan["DescEstilo"] != null && !string.IsNullOrEmpty(dictionaryExpan["DescEstilo"].ToString()))
                    {
                        ListaAlteracion.Add(new Item
                        {
                            vColor = dictionaryExpan["Estilo"].ToString(),
                            vValor = dictionaryExpan["AbrevEstilo"].ToString(),
                            vDescripcion = dictionaryExpan["DescEstilo"].ToString(),
                            iOrden = 3
                        });
                    }

                    // Mineral entries sort as Mineral 1, EstiloMineral 2, then the zone entry 3.
                    if (dictionaryExpan["DescMineral"] != null && !string.IsNullOrEmpty(dictionaryExpan["DescMineral"].ToString()))
                    {
                        ListaMineral.Add(new Item
                        {
                            vColor = dictionaryExpan["Mineral"].ToString(),
                            vValor = dictionaryExpan["AbrevMineral"].ToString(),
                            vDescripcion = dictionaryExpan["DescMineral"].ToString(),
                            iOrden = 1
                        });
                    }
                    if (dictionaryExpan["DescEstiloMineral"] != null && !string.IsNullOrEmpty(dictionaryExpan["DescEstiloMineral"].ToString()))
                    {
                        ListaMineral.Add(new Item
                        {
                            vColor = dictionaryExpan["EstiloMineral"].ToString(),
                            vValor = dictionaryExpan["AbrevEstiloMineral"].ToString(),
                            vDescripcion = dictionaryExpan["DescEstiloMineral"].ToString(),
                            iOrden = 2
                        });
                    }
                    if (dictionaryExpan["DescZonaMineral"] != null && !string.IsNullOrEmpty(dictionaryExpan["DescZonaMineral"].ToString()))
                    {
                        // The zone code key holds _x0020_ where its column name has a space. The
                        // log table below converts Zona Min to and from this same form.
                        ListaMineral.Add(new Item
                        {
                            vColor = dictionaryExpan["Zona_x0020_Min"].ToString(),
                            vValor = dictionaryExpan["AbrevZonaMineral"].ToString(),
                            vDescripcion = dictionaryExpan["DescZonaMineral"].ToString(),
                            iOrden = 3
                        });
                    }

                    // Structure entries set no iOrden, so all of them keep 0 and stay in
                    // first-seen order after the stable OrderBy.
                    if (dictionaryExpan["DescEstructura"] != null && !string.IsNullOrEmpty(dictionaryExpan["DescEstructura"].ToString()))
                    {
                        ListaEstructura.Add(new Item
                        {
                            vColor = dictionaryExpan["Estructura"].ToString(),
                            vValor = dictionaryExpan["AbrevEstructura"].ToString(),
                            vDescripcion = dictionaryExpan["DescEstructura"].ToString()
                        });
                    }
                }

                // Legend tables are added in this fixed order. An empty list adds no table at all.
                AgregarTablaDatos(ListaLitologia, ref document, Idiomas.TitLitologia);
                AgregarTablaDatos(ListaAlteracion, ref document, Idiomas.TitAlteracion);
                AgregarTablaDatos(ListaMineral, ref document, Idiomas.TitMineral);
                AgregarTablaDatos(ListaEstructura, ref document, Idiomas.TitEstructura);
            }

            int NroElementos; //CUÁNTOS ELEMENTOS VA A TENER LEYES

            // NroElementos selects the column count and width set of the log table, and the span
            // of its Leyes heading. _events repeats the same choice for the headings it draws on
            // later pages.
            NroElementos = iNroElementos;

            // Default layout of 17 fixed columns plus 7 Leyes columns. It stays in force when
            // NroElementos is 7 or any value outside 0 to 6.
            PdfPTable table = new PdfPTable(24);
            int[] widts;

            // Relative widths: 5 and 5 for the two Tramo columns, then eleven 3s for five
            // lithology, three alteration and three mineral columns. Next come 4 and 5 for the two
            // structure columns, 6 for Muestra, then the description, then one per Leyes column.
            // The fixed part sums to 58, so description plus Leyes always total 42; with seven
            // Leyes that is 10 + 32.
            widts = new int[] { 5, 5, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 4, 5, 6, 10, 5, 5, 5, 5, 4, 4, 4 };
            table.SetWidths(widts);

            // Each smaller count drops one Leyes column and widens the description. For 6 the
            // Leyes sum to 5+5+5+5+4+4 = 28, so the description gets 42 - 28 = 14. For 0 the
            // description takes all 42. The table and its widths array must have equal lengths, or
            // SetWidths rejects them.
            if (NroElementos == 6)
            {
                table = new PdfPTable(23);
                widts = new int[] { 5, 5, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 4, 5, 6, 14, 5, 5, 5, 5, 4, 4 };
                table.SetWidths(widts);
            }

            if (NroElementos == 5)
            {
                table = new PdfPTable(22);
                widts = new int[] { 5, 5, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 4, 5, 6, 18, 5, 5, 5, 5, 4 };
                table.SetWidths(widts);
            }

            if (NroElementos == 4)
            {
                table = new PdfPTable(21);
                widts = new int[] { 5, 5, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 4, 5, 6, 22, 5, 5, 5, 5 };
                table.SetWidths(widts);
            }

            if (NroElementos == 3)
            {
                table = new PdfPTable(20);
                widts = new int[] { 5, 5, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 4, 5, 6, 27, 5, 5, 5 };
                table.SetWidths(widts);
            }

            if (NroElementos == 2)
            {
                table = new PdfPTable(19);
                widts = new int[] { 5, 5, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 4, 5, 6, 32, 5, 5 };
                table.SetWidths(widts);
            }

            if (NroElementos == 1)
            {
                table = new PdfPTable(18);
                widts = new int[] { 5, 5, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 4, 5, 6, 37, 5 };
                table.SetWidths(widts);
            }

            if (NroElementos == 0)
            {
                table = new PdfPTable(17);
                widts = new int[] { 5, 5, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 4, 5, 6, 42 };
                table.SetWidths(widts);
            }


            // Stretches the table across the full width between the page margins.
            table.WidthPercentage = 100;

            // First heading row. The group titles span 2 + 5 + 3 + 3 + 2 = 15 columns, then
            // Muestra and the description take one column each, then the Leyes title spans its
            // columns, for 17 + NroElementos in all. HorizontalAlignment 1 centers the text and
            // VerticalAlignment 5 places it in the middle.
            cell = new PdfPCell(new Phrase(Idiomas.TitTramo.ToUpper(), font11Normal));
            cell.Colspan = 2;
            cell.HorizontalAlignment = 1;
            cell.VerticalAlignment = 5;
            table.AddCell(cell);

            cell = new PdfPCell(new Phrase(Idiomas.TitLitologia.ToUpper(), font11Normal));
            cell.Colspan = 5;
            cell.HorizontalAlignment = 1;
            cell.VerticalAlignment = 5;
            table.AddCell(cell);

            cell = new PdfPCell(new Phrase(Idiomas.TitAlteracion.ToUpper(), font11Normal));
            cell.Colspan = 3;
            cell.HorizontalAlignment = 1;
            cell.VerticalAlignment = 5;
            table.AddCell(cell);

            cell = new PdfPCell(new Phrase(Idiomas.TitMineral.ToUpper(), font11Normal));
            cell.Colspan = 3;
            cell.HorizontalAlignment = 1;
            cell.VerticalAlignment = 5;
            table.AddCell(cell);

            cell = new PdfPCell(new Phrase(Idiomas.TitEstructura.ToUpper(), font11Normal));
            cell.Colspan = 2;
            cell.HorizontalAlignment = 1;
            cell.VerticalAlignment = 5;
            table.AddCell(cell);

            // Spans the first and second heading rows and is rotated 90 degrees. Because of this
            // span, the second row writes no cell for Muestra.
            cell = new PdfPCell(new Phrase(Idiomas.TitMuestra, font11Normal));
            cell.Rowspan = 2;
            cell.HorizontalAlignment = 1;
            cell.VerticalAlignment = 5;
            cell.Rotation = 90;
            table.AddCell(cell);

            // Also spans both heading rows, so the key loop below skips Descripcion too.
            cell = new PdfPCell(new Phrase(Idiomas.TitDescripcion.ToUpper(), font11Normal));
            cell.Rowspan = 2;
            cell.HorizontalAlignment = 1;
            cell.VerticalAlignment = 5;
            table.AddCell(cell);

            // Left out entirely when there are no Leyes columns. For 1 to 6 the span equals
            // NroElementos; any other value keeps the span of 7 that fits the default 24-column
            // table.
            if (NroElementos != 0)
            {
                cell = new PdfPCell(new Phrase(Idiomas.TitLeyes.ToUpper(), font11Normal));
                cell.Colspan = 7;
                if (NroElementos == 6)
                {
                    cell.Colspan = 6;
                }
                if (NroElementos == 5)
                {
                    cell.Colspan = 5;
                }
                if (NroElementos == 4)
                {
                    cell.Colspan = 4;
                }
                if (NroElementos == 3)
                {
                    cell.Colspan = 3;
                }
                if (NroElementos == 2)
                {
                    cell.Colspan = 2;
                }
                if (NroElementos == 1)
                {
                    cell.Colspan = 1;
                }
                cell.HorizontalAlignment = 1;
                cell.VerticalAlignment = 5;
                table.AddCell(cell);
            }

            // Keys shown as fixed columns, in the order the data cells of every row are written.
            // Zona Min is spelled with a space here, while the row keys hold _x0020_ in its place,
            // so names are converted around every lookup.
            string[] filtrarColumnas = { "Desde", "Hasta", "Tipo", "SubTipo", "Composicion", "Forma", "Textura", "Alteracion", "Intensidad", "Estilo", "Mineral", "EstiloMineral", "Zona Min", "Estructura", "fAnguloReferencial", "Muestra", "Descripcion" };
            string vNombCol;

            // Names of the keys that become Leyes columns. They are taken from the first row and
            // reused for every data row and by the page handler.
            var columnasCont = new List<string>();
            string nombreColumnaTemp = string.Empty;

            if (listaDatos.Count > 0)
            {
                bool rowSpan;

                // The second heading row is built from the keys of the first row, in enumeration
                // order. Fixed headings follow that order while data cells follow filtrarColumnas,
                // so the keys must appear in the same order as that list for headings and values
                // to line up.
                dictionaryExpan = listaDatos[0];
                int cont = 0;

                foreach (var item in dictionaryExpan)
                {
                    // Keys encode spaces as _x0020_. Decoding them lets them match the entries of
                    // filtrarColumnas.
                    vNombCol = item.Key.Replace("_x0020_", " ");

                    // A key outside the fixed list is either ignored or, from position 54 on,
                    // treated as a Leyes column.
                    if (Array.IndexOf(filtrarColumnas, vNombCol) < 0)
                    {
                        // cont is the zero-based position of the key among all keys. Only keys at
                        // position 54 or later, in rows with at least 54 keys, count as Leyes
                        // columns, and every such key is added to columnasCont.
                        if (dictionaryExpan.Count >= 54 && cont >= 54)
                        {
                            columnasCont.Add(vNombCol);

                            // Positions 54 to 60 each get a heading cell with the decoded key
                            // name, so at most seven Leyes headings are written here.
                            if (cont == 54)
                            {
                                PdfPCell userCell = new PdfPCell(new Phrase(vNombCol, font11Normal));
                                userCell.HorizontalAlignment = 1;
                                userCell.VerticalAlignment = 5;
                                table.AddCell(userCell);
                            }

                            if (cont == 55)
                            {
                                PdfPCell userCell = new PdfPCell(new Phrase(vNombCol, font11Normal));
                                userCell.HorizontalAlignment = 1;
                                userCell.VerticalAlignment = 5;
                                table.AddCell(userCell);
                            }

                            if (cont == 56)
                            {
                                PdfPCell userCell = new PdfPCell(new Phrase(vNombCol, font11Normal));
                                userCell.HorizontalAlignment = 1;
                                userCell.VerticalAlignment = 5;
                                table.AddCell(userCell);
                            }

                            if (cont == 57)
                            {
                                PdfPCell userCell = new PdfPCell(new Phrase(vNombCol, font11Normal));
                                userCell.HorizontalAlignment = 1;
                                userCell.VerticalAlignment = 5;
                                table.AddCell(userCell);
                            }

                            if (cont == 58)
                            {
                                PdfPCell userCell = new PdfPCell(new Phrase(vNombCol, font11Normal));
                                userCell.HorizontalAlignment = 1;
                                userCell.VerticalAlignment = 5;
                                table.AddCell(userCell);
                            }

                            if (cont == 59)
                            {
                                PdfPCell userCell = new PdfPCell(new Phrase(vNombCol, font11Normal));
                                userCell.HorizontalAlignment = 1;
                                userCell.VerticalAlignment = 5;
                                table.AddCell(userCell);
                            }

                            if (cont == 60)
                            {
                                PdfPCell userCell = new PdfPCell(new Phrase(vNombCol, font11Normal));
                                userCell.HorizontalAlignment = 1;
                                userCell.VerticalAlignment = 5;
                                table.AddCell(userCell);
                            }

                        }

                        // When the last key of the row is a Leyes key, blank cells follow the
                        // written headings. Their number depends on NroElementos and on the last
                        // position. For example, with NroElementos 4 and the last key at 55, two
                        // headings (54 and 55) plus two blanks fill the four Leyes columns.
                        if (dictionaryExpan.Count - 1 == cont)
                        {
                            // With seven elements, the blanks run from five down to one as the
                            // last position moves from 54 to 58. At 59 or 60 no blank is added.
                            if (NroElementos == 7)
                            {
                                if (cont == 54)
                                {
                                    PdfPCell user1Cell = new PdfPCell();
                                    table.AddCell(user1Cell);

                                    PdfPCell user2Cell = new PdfPCell();
                                    table.AddCell(user2Cell);

                                    PdfPCell user3Cell = new PdfPCell();
                                    table.AddCell(user3Cell);

                                    PdfPCell user4Cell = new PdfPCell();
                                    table.AddCell(user4Cell);

                                    PdfPCell user5Cell = new PdfPCell();
                                    table.AddCell(user5Cell);

                                }

                                if (cont == 55)
                                {
                                    PdfPCell user1Cell = new PdfPCell();
                                    table.AddCell(user1Cell);

                                    PdfPCell user2Cell = new PdfPCell();
                                    table.AddCell(user2Cell);

                                    PdfPCell user3Cell = new PdfPCell();
                                    table.AddCell(user3Cell);

                                    PdfPCell user4Cell = new PdfPCell();
                                    table.AddCell(user4Cell);
                                }

                                if (cont == 56)
                                {
                                    PdfPCell user1Cell = new PdfPCell();
                                    table.AddCell(user1Cell);

                                    PdfPCell user2Cell = new PdfPCell();
                                    table.AddCell(user2Cell);

                                    PdfPCell user3Cell = new PdfPCell();
                                    table.AddCell(user3Cell);
                                }

                                if (cont == 57)
                                {
                                    PdfPCell user1Cell = new PdfPCell();
                                    table.AddCell(user1Cell);

                                    PdfPCell user2Cell = new PdfPCell();
                                    table.AddCell(user2Cell);
                                }

                                if (cont == 58)
                                {
                                    PdfPCell user1Cell = new PdfPCell();
                                    table.AddCell(user1Cell);
                                }
                            }

                            // The six-element and five-element branches add the same numbers of
                            // blanks: four after position 54, down to one after 57.
                            if (NroElementos == 6)
                            {
                                if (cont == 54)
                                {
                                    PdfPCell user1Cell = new PdfPCell();
                                    table.AddCell(user1Cell);

                                    PdfPCell user2Cell = new PdfPCell();
                                    table.AddCell(user2Cell);

                                    PdfPCell user3Cell = new PdfPCell();
                                    table.AddCell(user3Cell);

                                    PdfPCell user4Cell = new PdfPCell();
                                    table.AddCell(user4Cell);

                                }

                                if (cont == 55)
                                {
                                    PdfPCell user1Cell = new PdfPCell();
                                    table.AddCell(user1Cell);

                                    PdfPCell user2Cell = new PdfPCell();
                                    table.AddCell(user2Cell);

                                    PdfPCell user3Cell = new PdfPCell();
                                    table.AddCell(user3Cell);
                                }

                                if (cont == 56)
                                {
                                    PdfPCell user1Cell = new PdfPCell();
                                    table.AddCell(user1Cell);

                                    PdfPCell user2Cell = new PdfPCell();
                                    table.AddCell(user2Cell);
                                }

                                if (cont == 57)
                                {
                                    PdfPCell user1Cell = new PdfPCell();
                                    table.AddCell(user1Cell);
                                }
                            }

                            if (NroElementos == 5)
                            {
                                if (cont == 54)
                                {
                                    PdfPCell user1Cell = new PdfPCell();
                                    table.AddCell(user1Cell);

                                    PdfPCell user2Cell = new PdfPCell();
                                    table.AddCell(user2Cell);

                                    PdfPCell user3Cell = new PdfPCell();
                                    table.AddCell(user3Cell);

                                    PdfPCell user4Cell = new PdfPCell();
                                    table.AddCell(user4Cell);

                                }

                                if (cont == 55)
                                {
                                    PdfPCell user1Cell = new PdfPCell();
                                    table.AddCell(user1Cell);

                                    PdfPCell user2Cell = new PdfPCell();
                                    table.AddCell(user2Cell);

                                    PdfPCell user3Cell = new PdfPCell();
                                    table.AddCell(user3Cell);
                                }

                                if (cont == 56)
                                {
                                    PdfPCell user1Cell = new PdfPCell();
                                    table.AddCell(user1Cell);

                                    PdfPCell user2Cell = new PdfPCell();
                                    table.AddCell(user2Cell);
                                }

                                if (cont == 57)
                                {
                                    PdfPCell user1Cell = new PdfPCell();
                                    table.AddCell(user1Cell);
                                }
                            }

                            // With four elements there are three blanks after position 54, two
                            // after 55 and one after 56.
                            if (NroElementos == 4)
                            {
                                if (cont == 54)
                                {
                                    PdfPCell user1Cell = new PdfPCell();
                                    table.AddCell(user1Cell);

                                    PdfPCell user2Cell = new PdfPCell();
                                    table.AddCell(user2Cell);

                                    PdfPCell user3Cell = new PdfPCell();
                                    table.AddCell(user3Cell);

                                }

                                if (cont == 55)
                                {
                                    PdfPCell user1Cell = new PdfPCell();
                                    table.AddCell(user1Cell);

                                    PdfPCell user2Cell = new PdfPCell();
                                    table.AddCell(user2Cell);
                                }

                                if (cont == 56)
                                {
                                    PdfPCell user1Cell = new PdfPCell();
                                    table.AddCell(user1Cell);
                                }
                            }

                            // With three elements there are two blanks after position 54 and one
                            // after 55. At 56 the three headings already fill the Leyes columns.
                            if (NroElementos == 3)
                            {
                                if (cont == 54)
                                {
                                    PdfPCell user1Cell = new PdfPCell();
                                    table.AddCell(user1Cell);

                                    PdfPCell user2Cell = new PdfPCell();
                                    table.AddCell(user2Cell);

                                }

                                if (cont == 55)
                                {
                                    PdfPCell user1Cell = new PdfPCell();
                                    table.AddCell(user1Cell);
                                }
                            }
                        }
                    }
                    else
                    {
                        // Fixed key. Its heading is chosen in two steps: first a caption for the
                        // key, then the localized text for that caption.
                        string textoConcat = string.Empty;

                        rowSpan = false;

                        // Alteracion and Estructura get the caption Tipo, and EstiloMineral gets
                        // Estilo; each sits under its group title in the first heading row.
                        // fAnguloReferencial becomes Ang. Eje and Composicion takes its accented
                        // spelling.
                        if (vNombCol == "Alteracion")
                        {
                            textoConcat = "Tipo";
                        }
                        else if (vNombCol == "EstiloMineral")
                        {
                            textoConcat = "Estilo";
                        }
                        else if (vNombCol == "Estructura")
                        {
                            textoConcat = "Tipo";
                        }
                        else if (vNombCol == "fAnguloReferencial")
                        {
                            textoConcat = "Ang. Eje";
                        }
                        else if (vNombCol == "Composicion")
                        {
                            textoConcat = "Composición";
                        }
                        else if (vNombCol == "Muestra")
                        {
                            // Muestra and Descripcion already fill this row through their two-row
                            // spans, so no cell is written for them.
                            rowSpan = true;
                        }
                        else if (vNombCol == "Descripcion")
                        {
                            rowSpan = true;
                        }
                        else
                        {
                            textoConcat = vNombCol;
                        }

                        #region ETIQUETAS

                        // Maps the caption to localized text. Desde and Hasta reach here unchanged
                        // from the key. Every caption produced above has a branch here, so every
                        // fixed heading that is printed is localized.
                        if (textoConcat == "Desde")
                        {
                            textoConcat = Idiomas.TitDesde;
                        }
                        else if (textoConcat == "Hasta")
                        {
                            textoConcat = Idiomas.TitHasta;
                        }
                        else if (textoConcat == "Tipo")
                        {
                            textoConcat = Idiomas.TitTipo;
                        }
                        else if (textoConcat == "SubTipo")
                        {
                            textoConcat = Idiomas.TitSubTipo;
                        }
                        else if (textoConcat == "Composición")
                        {
                            textoConcat = Idiomas.TitComposicion;
                        }
                        else if (textoConcat == "Forma")
                        {
                            textoConcat = Idiomas.TitForma;
                        }
                        else if (textoConcat == "Textura")
                        {
                            textoConcat = Idiomas.TitTextura;
                        }
                        else if (textoConcat == "Intensidad")
                        {
                            textoConcat = Idiomas.TitIntensidad;
                        }
                        else if (textoConcat == "Estilo")
                        {
                            textoConcat = Idiomas.TitEstilon;
                        }
                        else if (textoConcat == "Mineral")
                        {
                            textoConcat = Idiomas.TitMineral;
                        }
                        else if (textoConcat == "Zona Min")
                        {
                            textoConcat = Idiomas.TitZonaMin;
                        }
                        else if (textoConcat == "Ang. Eje")
                        {
                            textoConcat = Idiomas.TitAngEje;
                        }
                        #endregion

                        // Fixed headings are rotated 90 degrees to fit the narrow columns, and are
                        // centered in both directions.
                        if (!rowSpan)
                        {
                            PdfPCell userCell = new PdfPCell(new Phrase(textoConcat, font11Normal));
                            userCell.Rotation = 90;
                            userCell.HorizontalAlignment = 1;
                            userCell.VerticalAlignment = 5;
                            table.AddCell(userCell);
                        }
                    }
                    // cont advances for every key, fixed or not, so the threshold of 54 counts
                    // positions across the whole row.
                    cont++;
                }

                // LeyesCodQam holds the raw value of the current column. abrevElemento holds the
                // abbreviation or plain value shown in the cell.
                string LeyesCodQam, abrevElemento = string.Empty;

                // COLUMNAS FIJAS
                for (int i = 0; i < listaDatos.Count; i++)
                {


                    // For every row: one cell per fixed column in filtrarColumnas order, followed
                    // by the row's Leyes cells. Together they fill exactly one table row when the
                    // counts match the layout.
                    for (int j = 0; j < filtrarColumnas.Length; j++)
                    {
                        dictionaryExpan = listaDatos[i];

                        if (dictionaryExpan != null)
                        {
                            LeyesCodQam = string.Empty;
                            abrevElemento = string.Empty;

                            vNombCol = filtrarColumnas[j];
                            


                            // Coded columns show the value of their Abrev column, while the code
                            // column itself supplies the background color. Every other column
                            // reads its own value for both.
                            if (vNombCol == "Tipo")
                            {
                                nombreColumnaTemp = "AbrevLitologia";
                            }
                            else if (vNombCol == "SubTipo")
                            {
                                nombreColumnaTemp = "AbrevSubtipo";
                            }
                            else if (vNombCol == "Composicion")
                            {
                                nombreColumnaTemp = "AbrevComposicion";
                            }
                            else if (vNombCol == "Forma")
                            {
                                nombreColumnaTemp = "AbrevForma";
                            }
                            else if (vNombCol == "Textura")
                            {
                                nombreColumnaTemp = "AbrevTextura";
                            }
                            else if (vNombCol == "Alteracion")
                            {
                                nombreColumnaTemp = "AbrevAlteracion";
                            }
                            else if (vNombCol == "Intensidad")
                            {
                                nombreColumnaTemp = "AbrevIntensidad";
                            }
                            else if (vNombCol == "Estilo")
                            {
                                nombreColumnaTemp = "AbrevEstilo";
                            }
                            else if (vNombCol == "Mineral")
                            {
                                nombreColumnaTemp = "AbrevMineral";
                            }
                            else if (vNombCol == "EstiloMineral")
                            {
                                nombreColumnaTemp = "AbrevEstiloMineral";
                            }
                            else if (vNombCol == "Zona Min")
                            {
                                nombreColumnaTemp = "AbrevZonaMineral";
                            }
                            else if (vNombCol == "Estructura")
                            {
                                nombreColumnaTemp = "AbrevEstructura";
                            }
                            else
                            {
                                nombreColumnaTemp = vNombCol;
                            }

                            // Names are converted back to the key form before lookup; for example,
                            // Zona Min becomes Zona_x0020_Min.
                            vNombCol = vNombCol.Replace(" ", "_x0020_");
                            nombreColumnaTemp = nombreColumnaTemp.Replace(" ", "_x0020_");


                            // A null value leaves the empty string set above, so the cell is
                            // printed blank.
                            if (dictionaryExpan[vNombCol] != null)
                            {
                                LeyesCodQam = dictionaryExpan[vNombCol].ToString();
                            }

                            if (dictionaryExpan[nombreColumnaTemp] != null)
                            {
                                abrevElemento = dictionaryExpan[nombreColumnaTemp].ToString();
                            }

                            // The twelve coded columns get a bold 6-point abbreviation, with a
                            // background color when the code holds one.
                            if (filtrarColumnas[j] == "Tipo" || filtrarColumnas[j] == "SubTipo" || filtrarColumnas[j] == "Composicion" || filtrarColumnas[j] == "Forma" || filtrarColumnas[j] == "Textura" || filtrarColumnas[j] == "Alteracion" || filtrarColumnas[j] == "Intensidad" || filtrarColumnas[j] == "Estilo" || filtrarColumnas[j] == "Mineral" || filtrarColumnas[j] == "EstiloMineral" || filtrarColumnas[j] == "Zona Min" || filtrarColumnas[j] == "Estructura")
                            {
                                var valor = new Chunk(abrevElemento, new iTextSharp.text.Font(0, 6, 1, Color.Black));

                                // Any non-empty code takes the color branch. An empty code gives a
                                // plain cell with the same text and alignment.
                                if (!string.IsNullOrEmpty(LeyesCodQam) || LeyesCodQam.Trim().Length != 0)
                                {
                                    // The code is read as comma-separated red, green and blue
                                    // parts.
                                    string[] vColor = LeyesCodQam.Split(',');

                                    cell = new PdfPCell(new Phrase(valor));

                                    if (vColor.Length > 2)
                                    {
                                        // Each part is parsed as a double with the current culture
                                        // and rounded to an int; Convert.ToInt32 rounds halves to
                                        // even, so a part of 12.5 becomes 12. A code with fewer
                                        // than three parts leaves the cell uncolored, and parts
                                        // after the third are ignored. A part that does not parse
                                        // throws FormatException.
                                        cell.BackgroundColor = new Color(Convert.ToInt32(double.Parse(vColor[0])), Convert.ToInt32(double.Parse(vColor[1])), Convert.ToInt32(double.Parse(vColor[2])));
                                    }

                                    cell.HorizontalAlignment = 1;
                                    cell.VerticalAlignment = 5;

                                    table.AddCell(cell);
                                }
                                else
                                {
                                    cell = new PdfPCell(new Phrase(valor));
                                    cell.HorizontalAlignment = 1;
                                    cell.VerticalAlignment = 5;

                                    table.AddCell(cell);
                                }
                            }
                            else
                            {
                                // Desde, Hasta, fAnguloReferencial, Muestra and Descripcion show
                                // their own value in 8-point type.
                                cell = new PdfPCell(new Phrase(new Chunk(abrevElemento, fontEtiquetas)));

                                cell.VerticalAlignment = 5;
                                cell.HorizontalAlignment = 1;

                                // Interval bounds and the description are left aligned. The angle
                                // and the sample stay centered.
                                if (filtrarColumnas[j] == "Desde" || filtrarColumnas[j] == "Hasta" || filtrarColumnas[j] == "Descripcion")
                                {
                                    cell.HorizontalAlignment = 0;
                                }

                                table.AddCell(cell);
                            }
                        }

                    }

                    // Hands the Leyes names to the page handler. It is set before the table is
                    // added, so pages that end during that Add draw their Leyes headings. It is
                    // set again on every row with the same list.
                    eventHandler.listaLeyes = columnasCont;

                    //COLUMNAS VARIABLES
                    for (int a = 0; a < columnasCont.Count; a++)
                    {
                        // Each Leyes cell shows the row's value for that key. A null value gives
                        // an empty cell.
                        LeyesCodQam = string.Empty;

                        // columnasCont holds decoded names, so spaces are turned back into _x0020_
                        // before the lookup.
                        vNombCol = columnasCont[a].Replace(" ", "_x0020_");

                        if (dictionaryExpan[vNombCol] != null)
                        {
                            LeyesCodQam = dictionaryExpan[vNombCol].ToString();
                        }

                        cell = new PdfPCell(new Phrase(new Phrase(LeyesCodQam, fontEtiquetas)));

                        // HorizontalAlignment 2 right-aligns the Leyes values.
                        cell.HorizontalAlignment = 2;


                        table.AddCell(cell);
                    }

                }

            }

            // Adding the log table lays its rows out over as many pages as needed, and each
            // finished page triggers OnEndPage. The table repeats none of its heading rows, so on
            // pages two and later the handler draws the headings instead.
            document.Add(table);


            // Adds a blank line after the log table.
            document.Add(Chunk.Newline);

            // Closing the document ends the last page, which fires OnEndPage one more time, and
            // writes out the PDF structure. The writer and the stream are closed after it.
            document.Close();
            writer.Close();

            fs.Close();

        }


        #endregion

        #region TABLA GENERICA

        /// <summary>
        /// Adds one legend table to document. Duplicate entries are dropped, entries are sorted by
        /// iOrden, and each entry takes two cells: its description, then its abbreviation on its
        /// color. An empty list adds nothing. The caller's list is left unchanged, because only the
        /// local parameter is replaced.
        /// </summary>
        private void AgregarTablaDatos(List<Item> lista, ref Document document, string nombreLista)
        {
            // Size 9 normal type, used for the title row.
            var font11Normal = new iTextSharp.text.Font(0, 9, 0, Color.Black);

            // Entries with equal color, description and abbreviation collapse to the first one
            // seen. GroupBy keeps first-seen order and OrderBy is stable, so entries with equal
            // iOrden keep that order.
            lista = lista.GroupBy(x => new { x.vColor, x.vDescripcion, x.vValor })
                .Select(x => x.FirstOrDefault()).OrderBy(x => x.iOrden).ToList();

            if (lista.Count > 0)
            {
                // Seven entries per row, each a description column followed by a narrower
                // abbreviation column. The widths sum to 100.
                PdfPTable table = new PdfPTable(14);
                int[] widts = new int[] { 11, 4, 11, 4, 10, 4, 10, 4, 10, 4, 10, 4, 10, 4 };

                table.SetWidths(widts);
                table.WidthPercentage = 100;

                // Title row spanning all 14 columns.
                var cell = new PdfPCell(new Phrase(nombreLista.ToUpper(), font11Normal));
                cell.Colspan = 14;
                table.AddCell(cell);

                for (int i = 0; i < lista.Count; i++)
                {
                    // Description in 6-point normal type. A bare phrase takes the table's default
                    // cell style, borders included.
                    Phrase testParagraph2 = new Phrase(new Chunk(lista[i].vDescripcion, new iTextSharp.text.Font(0, 6, 0, Color.Black)));

                    table.AddCell(testParagraph2);

                    // Abbreviation in 6-point bold type.
                    var valor = new Chunk(lista[i].vValor, new iTextSharp.text.Font(0, 6, 1, Color.Black));

                    // Any non-empty color string takes this branch. An empty string falls through
                    // to the plain cell below.
                    if (!string.IsNullOrEmpty(lista[i].vColor) || lista[i].vColor.Trim().Length != 0)
                    {
                        string[] vColor = lista[i].vColor.Split(',');

                        cell = new PdfPCell(new Phrase(valor));

                        // Fewer than three comma parts leave the cell uncolored. Otherwise the
                        // first three parts are parsed and rounded to RGB, as in the log table.
                        if (vColor.Length > 2)
                        {
                            cell.BackgroundColor = new Color(Convert.ToInt32(double.Parse(vColor[0])), Convert.ToInt32(double.Parse(vColor[1])), Convert.ToInt32(double.Parse(vColor[2])));
                        }

                        table.AddCell(cell);
                    }
                    else
                    {
                        testParagraph2 = new Phrase(valor);

                        table.AddCell(testParagraph2);
                    }


                }


                // Pads the last row with blank cells. longitudLista counts the entry cells, and
                // diferencia is the gap to the next multiple of 14, up to 112 cells (56 entries).
                // Beyond that, diferencia stays 0.
                int longitudLista = lista.Count * 2;

                int diferencia = 0;

                if (longitudLista <= 14)
                {
                    diferencia = 14 - longitudLista;
                }
                else if (longitudLista <= 28)
                {
                    diferencia = 28 - longitudLista;
                }
                else if (longitudLista <= 42)
                {
                    diferencia = 42 - longitudLista;
                }
                else if (longitudLista <= 56)
                {
                    diferencia = 56 - longitudLista;
                }
                else if (longitudLista <= 70)
                {
                    diferencia = 70 - longitudLista;
                }
                else if (longitudLista <= 84)
                {
                    diferencia = 84 - longitudLista;
                }
                else if (longitudLista <= 98)
                {
                    diferencia = 98 - longitudLista;
                }
                else if (longitudLista <= 112)
                {
                    diferencia = 112 - longitudLista;
                }

                // The loop runs diferencia + 1 times. With 3 entries there are 6 cells and
                // diferencia is 8, so nine blanks are added; eight complete the row and the ninth
                // starts a row that stays incomplete and is not drawn. With 7 entries diferencia
                // is 0, and the single blank also sits in an undrawn row.
                for (int i = 0; i <= diferencia; i++)
                {
                    Phrase testParagraph2 = new Phrase();

                    table.AddCell(testParagraph2);
                }


                // Ten points of space before the next table.
                table.SpacingAfter = 10;

                document.Add(table);
            }
        }
        #endregion


        #region ABRIR ARCHIVO
        /// <summary>
        /// Opens filename, from the storage root or its directorio subfolder, in a viewer app the
        /// user picks. If the folder cannot be created or the file does not exist, it returns
        /// without doing anything. There is no await, so it runs to the end before the task is
        /// returned.
        /// </summary>
        public async Task AbrirArchivo(string directorio, string filename)
        {
            // Becomes false only when the folder neither exists nor can be created.
            bool success = true;


            string root = null;

            //For Android
            if (Android.OS.Environment.IsExternalStorageEmulated)
            {
                // Same root choice as in ExportarHojaLogueoPDF, so with an empty directorio this
                // finds the exported file.
                root = Android.OS.Environment.ExternalStorageDirectory.ToString();
            }
            else
                root = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);

            if (!Directory.Exists(root))
            {
                Directory.CreateDirectory(root);
            }

            // A null or empty directorio keeps the root itself; otherwise root and directorio are
            // joined with a forward slash.
            var pahtMyDir = root;
            if (!string.IsNullOrEmpty(directorio))
            {
                pahtMyDir = $"{root}/{directorio}";
            }

            var myNewFolder = new Java.IO.File(pahtMyDir);

            // Mkdir creates only the last folder level. A multi-level directorio whose parent
            // folders do not exist therefore leaves success false.
            if (!myNewFolder.Exists() && !myNewFolder.Mkdir())
            {
                success = false;
            }
            if (success)
            {
                var FILE = new Java.IO.File(myNewFolder, filename);

                // Nothing is opened when the file is missing.
                if (FILE.Exists())
                {
                    // A file Uri of the file. Its extension is read from the Uri's string form and
                    // mapped to a MIME type, for example pdf to application/pdf, so the intent
                    // matches apps that handle that type.
                    Android.Net.Uri path = Android.Net.Uri.FromFile(FILE);
                    string extension = Android.Webkit.MimeTypeMap.GetFileExtensionFromUrl(Android.Net.Uri.FromFile(FILE).ToString());
                    string mimeType = Android.Webkit.MimeTypeMap.Singleton.GetMimeTypeFromExtension(extension);

                    // ACTION_VIEW with both data and type set lets Android offer the apps able to
                    // display the file.
                    Android.Content.Intent intent = new Android.Content.Intent(Android.Content.Intent.ActionView);
                    intent.SetDataAndType(path, mimeType);
                    var appContext = Android.App.Application.Context;



                    // Wrapped in a chooser titled Choose App, so the user picks the viewer each
                    // time. NewTask is required because the activity is started from the
                    // application context rather than from an Activity.
                    var intent2 = Android.Content.Intent.CreateChooser(intent, "Choose App");
                    intent2.SetFlags(Android.Content.ActivityFlags.NewTask);
                    appContext.StartActivity(intent2);
                }
            }
        }
        #endregion

        #region Get File Path

        /// <summary>
        /// Returns the full path of filename in the root or its directorio subfolder, using the
        /// same root and folder rules as AbrirArchivo. Returns an empty string when the folder is
        /// missing and cannot be created, or when the file does not exist.
        /// </summary>
        public async Task<string> GetFilePath(string directorio, string filename)
        {
            var filePath = string.Empty;

            bool success = true;

            string root = null;

            //For Android
            if (Android.OS.Environment.IsExternalStorageEmulated)
            {
                root = Android.OS.Environment.ExternalStorageDirectory.ToString();
            }
            else
                root = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);

            if (!Directory.Exists(root))
            {
                Directory.CreateDirectory(root);
            }

            var pahtMyDir = root;

            if (!string.IsNullOrEmpty(directorio))
            {
                pahtMyDir = $"{root}/{directorio}";
            }

            var myNewFolder = new Java.IO.File(pahtMyDir);

            // Same single-level Mkdir as in AbrirArchivo. A failed create leaves filePath empty.
            if (!myNewFolder.Exists() && !myNewFolder.Mkdir())
            {
                success = false;
            }
            if (success)
            {
                var FILE = new Java.IO.File(myNewFolder, filename);

                if (FILE.Exists())
                {
                    // Path is set only for an existing file.
                    filePath = FILE.Path;
                }
            }

            return filePath;
        }
        #endregion


        /// <summary>
        /// Page event handler for the export. At each page end it draws the title header and, from
        /// page two on, a copy of the log table's column headings. Its fields are set by
        /// ExportarHojaLogueoPDF, some before the build and listaLeyes during it.
        /// </summary>
        private class _events : PdfPageEventHelper
        {
            /// <summary>
            /// Same rows as the export. The first row's keys drive the heading labels.
            /// </summary>
            public List<ExpandoObject> listaDatos = new List<ExpandoObject>();
            /// <summary>
            /// Decoded Leyes column names. It is replaced by the export's columnasCont just before
            /// the log table is added, and stays empty until then.
            /// </summary>
            public List<string> listaLeyes = new List<string>();
            /// <summary>
            /// Number of Leyes columns, matching the layout of the export's table.
            /// </summary>
            public int iNroElementos;

            /// <summary>
            /// Text printed under the title in the header.
            /// </summary>
            public string vMinaProy;

            /// <summary>
            /// Runs for every finished page. Drawing uses absolute positions on the direct content,
            /// so the flowing content of the page does not move; only the margins set here affect
            /// the next page.
            /// </summary>
            public override void OnEndPage(PdfWriter writer, Document document)
            {
                // Style 4 underlines the 14-point title. The other fonts are normal weight.
                var fontTitulo = new iTextSharp.text.Font(0, 14, 4, Color.Black);
                var font11Normal = new iTextSharp.text.Font(0, 10, 0, Color.Black);
                var fontEtiquetas = new iTextSharp.text.Font(0, 8, 0, Color.Black);
                var fontNumeros = new iTextSharp.text.Font(0, 9, 0, Color.Black);

                // Current page number, used in the page cell and to decide whether the column
                // headings are drawn.
                int pageN = document.PageNumber;

                var Titulo = new Phrase(Idiomas.TitRegistroLogueoGeo.ToUpper(), fontTitulo);
                var EmpresaCliente = new Phrase(vMinaProy, font11Normal);
                var Pagina = new Phrase(String.Format("{0} {1}", Idiomas.TitPagina, pageN.ToString()), fontEtiquetas);

                PdfPCell userCell = new PdfPCell();


                // Three cells side by side: logo, title block and page number, with widths 10, 80
                // and 10.
                PdfPTable Header = new PdfPTable(3);
                Header.WidthPercentage = 100;

                // WriteSelectedRows needs an absolute width. This one spans between the margins,
                // which on A3 is 842 - 20 - 20 = 802 points.
                Header.TotalWidth = document.PageSize.Width - document.LeftMargin - document.RightMargin;

                int[] widths = new int[] { 10, 80, 10 };

                Header.SetWidths(widths);

                PdfPCell cell = new PdfPCell();

                // The logo is read from an app resource stream on every page end.
                var resourceService = DependencyService.Get<DrameVia.Services.Resources.IResourceService>();
                iTextSharp.text.Image img = null;

                using (Stream fs = resourceService.GetResourceStream("Logo_FENVERIX.jpg"))
                {
                    img = iTextSharp.text.Image.GetInstance(fs);
                    // Scales the logo to 32 percent of its natural size.
                    img.ScalePercent(32.0f);
                    cell.Image = img;
                }
                // Centered in both directions, with its right border removed so it joins the title
                // block next to it.
                cell.Rowspan = 2;
                cell.VerticalAlignment = 5;
                cell.HorizontalAlignment = 1;
                cell.BorderWidthRight = 0;

                Header.AddCell(cell);


                // Single-column table that stacks the title over the vMinaProy text, both centered
                // and without borders.
                PdfPTable innerLeft = new PdfPTable(1);
                innerLeft.WidthPercentage = 100;
                innerLeft.SetWidths(new int[] { 100 });

                cell = new PdfPCell();
                cell = new PdfPCell(Titulo);
                cell.HorizontalAlignment = 1;
                cell.BorderWidthBottom = 0;
                cell.BorderWidthTop = 0;
                cell.BorderWidthLeft = 0;
                cell.BorderWidthRight = 0;

                innerLeft.AddCell(cell);

                cell = new PdfPCell(EmpresaCliente);
                cell.HorizontalAlignment = 1;
                cell.BorderWidthTop = 0;
                cell.BorderWidthBottom = 0;
                cell.BorderWidthLeft = 0;
                cell.BorderWidthRight = 0;

                innerLeft.AddCell(cell);

                // A PdfPCell built from a table nests that table inside the header's middle cell.
                userCell = new PdfPCell(innerLeft);

                Header.AddCell(userCell);



                // Page cell holding the localized page word and the number, for example followed
                // by 3 on the third page. Its left border is removed.
                userCell = new PdfPCell(Pagina);

                userCell.VerticalAlignment = 5;
                userCell.HorizontalAlignment = 1;
                userCell.BorderWidthLeft = 0;

                Header.AddCell(userCell);
                Header.SpacingAfter = 10;

                // PageNumber starts at 1, so this runs at every page end. The new margins take
                // effect from the next page: a top margin of 151.9 leaves space for the header and
                // the headings drawn below it. Page one keeps the top margin of 70 set when the
                // document was created.
                if (writer.PageNumber >= 1)
                {
                    document.SetMargins(20, 20, 151.90f, 20);
                }

                //AGREGAR TABLA DE CONTENIDO

                int NroElementos; //CUÁNTOS ELEMENTOS VA A TENER LEYES

                NroElementos = iNroElementos;

                // The table's own heading rows appear where it begins. From page two on, this copy
                // is drawn at the top of every page.
                if (pageN >= 2)
                {
                    // The column count runs from 24 down to 17 for 7 down to 0 elements. Any other
                    // value gives 17.
                    var table = new PdfPTable(NroElementos == 7 ? 24 : (NroElementos == 6 ? 23 : (NroElementos == 5 ? 22 : (NroElementos == 4 ? 21 : (NroElementos == 3 ? 20 : (NroElementos == 2 ? 19 : (NroElementos == 1 ? 18 : 17)))))));
                    // Absolute width needed by WriteSelectedRows, the same span between the
                    // margins as the header.
                    table.TotalWidth = document.PageSize.Width - document.LeftMargin - document.RightMargin;

                    // Same width sets as the export, so the copied headings line up with the table
                    // columns below them.
                    if (NroElementos == 7)
                    {
                        int[] widts = new int[] { 5, 5, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 4, 5, 6, 10, 5, 5, 5, 5, 4, 4, 4 };
                        table.SetWidths(widts);
                    }

                    if (NroElementos == 6)
                    {
                        int[] widts = new int[] { 5, 5, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 4, 5, 6, 14, 5, 5, 5, 5, 4, 4 };
                        table.SetWidths(widts);
                    }

                    if (NroElementos == 5)
                    {
                        int[] widts = new int[] { 5, 5, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 4, 5, 6, 18, 5, 5, 5, 5, 4 };
                        table.SetWidths(widts);
                    }

                    if (NroElementos == 4)
                    {
                        int[] widts = new int[] { 5, 5, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 4, 5, 6, 22, 5, 5, 5, 5 };
                        table.SetWidths(widts);
                    }

                    if (NroElementos == 3)
                    {
                        int[] widts = new int[] { 5, 5, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 4, 5, 6, 27, 5, 5, 5 };
                        table.SetWidths(widts);
                    }

                    if (NroElementos == 2)
                    {
                        int[] widts = new int[] { 5, 5, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 4, 5, 6, 32, 5, 5 };
                        table.SetWidths(widts);
                    }

                    if (NroElementos == 1)
                    {
                        int[] widts = new int[] { 5, 5, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 4, 5, 6, 37, 5 };
                        table.SetWidths(widts);
                    }

                    if (NroElementos == 0)
                    {
                        int[] widts = new int[] { 5, 5, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 4, 5, 6, 42 };
                        table.SetWidths(widts);
                    }


                    table.WidthPercentage = 100;

                    // First heading row as in the export, with group titles spanning 2, 5, 3, 3
                    // and 2 columns.
                    var cell2 = new PdfPCell(new Phrase(Idiomas.TitTramo.ToUpper(), fontNumeros));
                    cell2.Colspan = 2;
                    cell2.HorizontalAlignment = 1;
                    cell2.VerticalAlignment = 5;
                    table.AddCell(cell2);

                    cell2 = new PdfPCell(new Phrase(Idiomas.TitLitologia.ToUpper(), fontNumeros));
                    cell2.Colspan = 5;
                    cell2.HorizontalAlignment = 1;
                    cell2.VerticalAlignment = 5;
                    table.AddCell(cell2);

                    cell2 = new PdfPCell(new Phrase(Idiomas.TitAlteracion.ToUpper(), fontNumeros));
                    cell2.Colspan = 3;
                    cell2.HorizontalAlignment = 1;
                    cell2.VerticalAlignment = 5;
                    table.AddCell(cell2);

                    cell2 = new PdfPCell(new Phrase(Idiomas.TitMineral.ToUpper(), fontNumeros));
                    cell2.Colspan = 3;
                    cell2.HorizontalAlignment = 1;
                    cell2.VerticalAlignment = 5;
                    table.AddCell(cell2);

                    cell2 = new PdfPCell(new Phrase(Idiomas.TitEstructura.ToUpper(), fontNumeros));
                    cell2.Colspan = 2;
                    cell2.HorizontalAlignment = 1;
                    cell2.VerticalAlignment = 5;
                    table.AddCell(cell2);

                    // Muestra and the description each get a blank top cell with its bottom border
                    // removed. The matching cell in the second row has its top border removed, so
                    // the pair reads as one tall cell without a row span.
                    cell2 = new PdfPCell(new Phrase("", fontNumeros));
                    cell2.HorizontalAlignment = 1;
                    cell2.VerticalAlignment = 5;
                    cell2.BorderWidthBottom = 0;
                    cell2.Rotation = 90;
                    table.AddCell(cell2);

                    cell2 = new PdfPCell(new Phrase("", fontNumeros));
                    cell2.HorizontalAlignment = 1;
                    cell2.VerticalAlignment = 5;
                    cell2.BorderWidthBottom = 0;
                    table.AddCell(cell2);

                    // Leyes title, with its span chosen the same way as in the export.
                    if (NroElementos != 0)
                    {
                        cell2 = new PdfPCell(new Phrase(Idiomas.TitLeyes.ToUpper(), fontNumeros));
                        cell2.Colspan = 7;
                        if (NroElementos == 6)
                        {
                            cell2.Colspan = 6;
                        }
                        if (NroElementos == 5)
                        {
                            cell2.Colspan = 5;
                        }
                        if (NroElementos == 4)
                        {
                            cell2.Colspan = 4;
                        }
                        if (NroElementos == 3)
                        {
                            cell2.Colspan = 3;
                        }
                        if (NroElementos == 2)
                        {
                            cell2.Colspan = 2;
                        }
                        if (NroElementos == 1)
                        {
                            cell2.Colspan = 1;
                        }
                        cell2.HorizontalAlignment = 1;
                        cell2.VerticalAlignment = 5;
                        table.AddCell(cell2);
                    }

                    string[] filtrarColumnas = { "Desde", "Hasta", "Tipo", "SubTipo", "Composicion", "Forma", "Textura", "Alteracion", "Intensidad", "Estilo", "Mineral", "EstiloMineral", "Zona Min", "Estructura", "fAnguloReferencial", "Muestra", "Descripcion" };
                    string vNombCol;

                    if (listaDatos.Count > 0)
                    {
                        bool rowSpan;

                        // Headings come from the first row's keys, as in the export.
                        IDictionary<string, object> dictionaryExpan = listaDatos[0];
                        int cont = 0;

                        foreach (var item in dictionaryExpan)
                        {
                            vNombCol = item.Key.Replace("_x0020_", " ");

                            if (Array.IndexOf(filtrarColumnas, vNombCol) < 0)
                            {
                                // Here cont advances only for keys outside filtrarColumnas (see
                                // the increment below). It reaches 54 only when a row has at least
                                // 55 such keys; with fewer, this loop writes no Leyes headings and
                                // the listaLeyes loop supplies them.
                                if (dictionaryExpan.Count >= 54 && cont >= 54)
                                {
                                    if (cont == 54)
                                    {
                                        PdfPCell userCell2 = new PdfPCell(new Phrase(vNombCol, fontNumeros));
                                        userCell2.HorizontalAlignment = 1;
                                        userCell2.VerticalAlignment = 5;
                                        table.AddCell(userCell2);
                                    }

                                    if (cont == 55)
                                    {
                                        PdfPCell userCell2 = new PdfPCell(new Phrase(vNombCol, fontNumeros));
                                        userCell2.HorizontalAlignment = 1;
                                        userCell2.VerticalAlignment = 5;
                                        table.AddCell(userCell2);
                                    }

                                    if (cont == 56)
                                    {
                                        PdfPCell userCell2 = new PdfPCell(new Phrase(vNombCol, fontNumeros));
                                        userCell2.HorizontalAlignment = 1;
                                        userCell2.VerticalAlignment = 5;
                                        table.AddCell(userCell2);
                                    }

                                    if (cont == 57)
                                    {
                                        PdfPCell userCell2 = new PdfPCell(new Phrase(vNombCol, fontNumeros));
                                        userCell2.HorizontalAlignment = 1;
                                        userCell2.VerticalAlignment = 5;
                                        table.AddCell(userCell2);
                                    }

                                    if (cont == 58)
                                    {
                                        PdfPCell userCell2 = new PdfPCell(new Phrase(vNombCol, fontNumeros));
                                        userCell2.HorizontalAlignment = 1;
                                        userCell2.VerticalAlignment = 5;
                                        table.AddCell(userCell2);
                                    }

                                    if (cont == 59)
                                    {
                                        PdfPCell userCell2 = new PdfPCell(new Phrase(vNombCol, fontNumeros));
                                        userCell2.HorizontalAlignment = 1;
                                        userCell2.VerticalAlignment = 5;
                                        table.AddCell(userCell2);
                                    }

                                    if (cont == 60)
                                    {
                                        PdfPCell userCell2 = new PdfPCell(new Phrase(vNombCol, fontNumeros));
                                        userCell2.HorizontalAlignment = 1;
                                        userCell2.VerticalAlignment = 5;
                                        table.AddCell(userCell2);
                                    }

                                }

                                // Pads with blanks using the same pattern as in the export, but
                                // with cont counted as described above.
                                if (dictionaryExpan.Count - 1 == cont)
                                {
                                    if (NroElementos == 7)
                                    {
                                        if (cont == 54)
                                        {
                                            PdfPCell user1Cell = new PdfPCell();
                                            table.AddCell(user1Cell);

                                            PdfPCell user2Cell = new PdfPCell();
                                            table.AddCell(user2Cell);

                                            PdfPCell user3Cell = new PdfPCell();
                                            table.AddCell(user3Cell);

                                            PdfPCell user4Cell = new PdfPCell();
                                            table.AddCell(user4Cell);

                                            PdfPCell user5Cell = new PdfPCell();
                                            table.AddCell(user5Cell);

                                        }

                                        if (cont == 55)
                                        {
                                            PdfPCell user1Cell = new PdfPCell();
                                            table.AddCell(user1Cell);

                                            PdfPCell user2Cell = new PdfPCell();
                                            table.AddCell(user2Cell);

                                            PdfPCell user3Cell = new PdfPCell();
                                            table.AddCell(user3Cell);

                                            PdfPCell user4Cell = new PdfPCell();
                                            table.AddCell(user4Cell);
                                        }

                                        if (cont == 56)
                                        {
                                            PdfPCell user1Cell = new PdfPCell();
                                            table.AddCell(user1Cell);

                                            PdfPCell user2Cell = new PdfPCell();
                                            table.AddCell(user2Cell);

                                            PdfPCell user3Cell = new PdfPCell();
                                            table.AddCell(user3Cell);
                                        }

                                        if (cont == 57)
                                        {
                                            PdfPCell user1Cell = new PdfPCell();
                                            table.AddCell(user1Cell);

                                            PdfPCell user2Cell = new PdfPCell();
                                            table.AddCell(user2Cell);
                                        }

                                        if (cont == 58)
                                        {
                                            PdfPCell user1Cell = new PdfPCell();
                                            table.AddCell(user1Cell);
                                        }
                                    }

                                    if (NroElementos == 6)
                                    {
                                        if (cont == 54)
                                        {
                                            PdfPCell user1Cell = new PdfPCell();
                                            table.AddCell(user1Cell);

                                            PdfPCell user2Cell = new PdfPCell();
                                            table.AddCell(user2Cell);

                                            PdfPCell user3Cell = new PdfPCell();
                                            table.AddCell(user3Cell);

                                            PdfPCell user4Cell = new PdfPCell();
                                            table.AddCell(user4Cell);

                                        }

                                        if (cont == 55)
                                        {
                                            PdfPCell user1Cell = new PdfPCell();
                                            table.AddCell(user1Cell);

                                            PdfPCell user2Cell = new PdfPCell();
                                            table.AddCell(user2Cell);

                                            PdfPCell user3Cell = new PdfPCell();
                                            table.AddCell(user3Cell);
                                        }

                                        if (cont == 56)
                                        {
                                            PdfPCell user1Cell = new PdfPCell();
                                            table.AddCell(user1Cell);

                                            PdfPCell user2Cell = new PdfPCell();
                                            table.AddCell(user2Cell);
                                        }

                                        if (cont == 57)
                                        {
                                            PdfPCell user1Cell = new PdfPCell();
                                            table.AddCell(user1Cell);
                                        }
                                    }

                                    if (NroElementos == 5)
                                    {
                                        if (cont == 54)
                                        {
                                            PdfPCell user1Cell = new PdfPCell();
                                            table.AddCell(user1Cell);

                                            PdfPCell user2Cell = new PdfPCell();
                                            table.AddCell(user2Cell);

                                            PdfPCell user3Cell = new PdfPCell();
                                            table.AddCell(user3Cell);

                                            PdfPCell user4Cell = new PdfPCell();
                                            table.AddCell(user4Cell);

                                        }

                                        if (cont == 55)
                                        {
                                            PdfPCell user1Cell = new PdfPCell();
                                            table.AddCell(user1Cell);

                                            PdfPCell user2Cell = new PdfPCell();
                                            table.AddCell(user2Cell);

                                            PdfPCell user3Cell = new PdfPCell();
                                            table.AddCell(user3Cell);
                                        }

                                        if (cont == 56)
                                        {
                                            PdfPCell user1Cell = new PdfPCell();
                                            table.AddCell(user1Cell);

                                            PdfPCell user2Cell = new PdfPCell();
                                            table.AddCell(user2Cell);
                                        }

                                        if (cont == 57)
                                        {
                                            PdfPCell user1Cell = new PdfPCell();
                                            table.AddCell(user1Cell);
                                        }
                                    }

                                    if (NroElementos == 4)
                                    {
                                        if (cont == 54)
                                        {
                                            PdfPCell user1Cell = new PdfPCell();
                                            table.AddCell(user1Cell);

                                            PdfPCell user2Cell = new PdfPCell();
                                            table.AddCell(user2Cell);

                                            PdfPCell user3Cell = new PdfPCell();
                                            table.AddCell(user3Cell);

                                        }

                                        if (cont == 55)
                                        {
                                            PdfPCell user1Cell = new PdfPCell();
                                            table.AddCell(user1Cell);

                                            PdfPCell user2Cell = new PdfPCell();
                                            table.AddCell(user2Cell);
                                        }

                                        if (cont == 56)
                                        {
                                            PdfPCell user1Cell = new PdfPCell();
                                            table.AddCell(user1Cell);
                                        }
                                    }

                                    if (NroElementos == 3)
                                    {
                                        if (cont == 54)
                                        {
                                            PdfPCell user1Cell = new PdfPCell();
                                            table.AddCell(user1Cell);

                                            PdfPCell user2Cell = new PdfPCell();
                                            table.AddCell(user2Cell);

                                        }

                                        if (cont == 55)
                                        {
                                            PdfPCell user1Cell = new PdfPCell();
                                            table.AddCell(user1Cell);
                                        }
                                    }
                                }
                                // Counts only the keys outside the fixed list.
                                cont++;
                            }
                            else
                            {
                                string textoConcat = string.Empty;

                                rowSpan = false;

                                if (vNombCol == "Alteracion")
                                {
                                    textoConcat = "Tipo";
                                }
                                else if (vNombCol == "EstiloMineral")
                                {
                                    textoConcat = "Estilo";
                                }
                                else if (vNombCol == "Estructura")
                                {
                                    textoConcat = "Tipo";
                                }
                                else if (vNombCol == "fAnguloReferencial")
                                {
                                    textoConcat = "Ang. Eje";
                                }
                                else if (vNombCol == "Composicion")
                                {
                                    textoConcat = "Composición";
                                }
                                else if (vNombCol == "Muestra")
                                {
                                    // Unlike the export, Muestra and Descripcion are written in
                                    // this second row, as the lower halves of the cells opened in
                                    // the first row.
                                    rowSpan = true;
                                    textoConcat = "Muestra";
                                }
                                else if (vNombCol == "Descripcion")
                                {
                                    rowSpan = true;
                                    // Two leading line breaks push the description caption toward
                                    // the lower part of the tall cell.
                                    textoConcat = "\n\nDESCRIPCIÓN";
                                }
                                else
                                {
                                    textoConcat = vNombCol;
                                }

                                #region ETIQUETAS

                                if (textoConcat == "Desde")
                                {
                                    textoConcat = Idiomas.TitDesde;
                                }
                                else if (textoConcat == "Hasta")
                                {
                                    textoConcat = Idiomas.TitHasta;
                                }
                                else if (textoConcat == "Tipo")
                                {
                                    textoConcat = Idiomas.TitTipo;
                                }
                                else if (textoConcat == "SubTipo")
                                {
                                    textoConcat = Idiomas.TitSubTipo;
                                }
                                else if (textoConcat == "Composición")
                                {
                                    textoConcat = Idiomas.TitComposicion;
                                }
                                else if (textoConcat == "Forma")
                                {
                                    textoConcat = Idiomas.TitForma;
                                }
                                else if (textoConcat == "Textura")
                                {
                                    textoConcat = Idiomas.TitTextura;
                                }
                                else if (textoConcat == "Intensidad")
                                {
                                    textoConcat = Idiomas.TitIntensidad;
                                }
                                else if (textoConcat == "Estilo")
                                {
                                    textoConcat = Idiomas.TitEstilon;
                                }
                                else if (textoConcat == "Mineral")
                                {
                                    textoConcat = Idiomas.TitMineral;
                                }
                                else if (textoConcat == "Zona Min")
                                {
                                    textoConcat = Idiomas.TitZonaMin;
                                }
                                else if (textoConcat == "Ang. Eje")
                                {
                                    textoConcat = Idiomas.TitAngEje;
                                }
                                else if (textoConcat == "Muestra")
                                {
                                    // Localized captions for the two cells that the export leaves
                                    // to its row spans.
                                    textoConcat = Idiomas.TitMuestra;
                                }
                                else if (textoConcat == "\n\nDESCRIPCIÓN")
                                {
                                    textoConcat = $"\n\n{Idiomas.TitDescripcion.ToUpper()}";
                                }
                                #endregion

                                if (!rowSpan)
                                {
                                    PdfPCell userCell2 = new PdfPCell(new Phrase(textoConcat, fontNumeros));
                                    userCell2.Rotation = 90;
                                    userCell2.HorizontalAlignment = 1;
                                    userCell2.VerticalAlignment = 5;
                                    table.AddCell(userCell2);
                                }
                                else
                                {
                                    // Lower half of a two-part cell, with its top border removed.
                                    // The description caption is centered and top aligned
                                    // (VerticalAlignment 4) after its line breaks. The Muestra
                                    // caption is rotated 90 degrees and right aligned.
                                    PdfPCell userCell2 = new PdfPCell(new Phrase(textoConcat, fontNumeros));

                                    if (vNombCol != "Muestra")
                                    {
                                        userCell2.HorizontalAlignment = 1;
                                        userCell2.VerticalAlignment = 4;
                                    }
                                    else
                                    {
                                        userCell2.HorizontalAlignment = 2;
                                        userCell2.VerticalAlignment = 5;
                                        userCell2.Rotation = 90;
                                    }
                                    userCell2.BorderWidthTop = 0;
                                    table.AddCell(userCell2);

                                }
                            }
                        }

                        // One heading per Leyes name collected by the export, written in key form
                        // with _x0020_ for spaces.
                        for (int j = 0; j < listaLeyes.Count; j++)
                        {
                            vNombCol = listaLeyes[j].Replace(" ", "_x0020_");

                            var cell1 = new PdfPCell(new Phrase(vNombCol, fontNumeros));
                            cell1.HorizontalAlignment = 1; //0=Left, 1=Centre, 2=Right
                            cell1.VerticalAlignment = 5;

                            table.AddCell(cell1);
                        }
                    }

                    table.SpacingAfter = 100;
                    // The header is drawn with its top edge 36 points below the page top, and the
                    // headings 40 points lower; on A3 that is y 1155 and 1115. The row range 0 to
                    // -1 writes every row.
                    Header.WriteSelectedRows(0, -1, document.LeftMargin, document.PageSize.Height - 36, writer.DirectContent);
                    table.WriteSelectedRows(0, -1, document.LeftMargin, document.PageSize.Height - 36 - 40, writer.DirectContent);

                }
                else
                {
                    // Page one gets only the header.
                    Header.WriteSelectedRows(0, -1, document.LeftMargin, document.PageSize.Height - 36, writer.DirectContent);
                }
            }


        }


        /// <summary>
        /// One legend entry, built by the export and drawn by AgregarTablaDatos.
        /// </summary>
        public class Item
        {
            /// <summary>
            /// Comma-separated RGB code. Fewer than three parts means no background color.
            /// </summary>
            public string vColor { get; set; }
            /// <summary>
            /// Abbreviation printed on the colored cell.
            /// </summary>
            public string vValor { get; set; }
            /// <summary>
            /// Text printed in the cell before the abbreviation.
            /// </summary>
            public string vDescripcion { get; set; }
            /// <summary>
            /// Sort key within one legend table. Lower values come first, and it is 0 when not set.
            /// </summary>
            public int iOrden { get; set; }
        }


    }

}
