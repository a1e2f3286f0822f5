using System;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using DrameVia.Common;
using DrameVia.Helpers;
using SkiaSharp;
using Xamarin.Forms;
using Xunit;
using ZXing;
using ZXing.Common;

namespace DrameVia.Tests
{
    /// <summary>Device: the Lector switch's scanner page (an image file of a code) and the GPS of channel and card headers.</summary>
    public class DeviceTests : UiTest
    {
        public DeviceTests() : base(MasterTables.BeforeEachTest, startSession: false)
        {
        }

        /// <summary>A fresh app signed in offline as geologo1 on the home page, then the given home button.</summary>
        void Home(string button)
        {
            Restart();
            SignIn(online: false, spanish: true);
            Do("tap " + button);
        }

        Entry Under(string label) => session.Find<Entry>(At(label).ToString());

        /// <summary>A PNG of the code written by ZXing.Net, drawn with SkiaSharp.</summary>
        static string CodeImage(BarcodeFormat format, string text)
        {
            var writer = new BarcodeWriterPixelData { Format = format, Options = new EncodingOptions { Width = 300, Height = format == BarcodeFormat.QR_CODE ? 300 : 120, Margin = 10 } };
            var pixels = writer.Write(text);
            using (var bitmap = new SKBitmap(new SKImageInfo(pixels.Width, pixels.Height, SKColorType.Bgra8888, SKAlphaType.Premul)))
            {
                Marshal.Copy(pixels.Pixels, 0, bitmap.GetPixels(), pixels.Pixels.Length);
                var path = Path.Combine(AppHost.DataFolder, format + "-" + Guid.NewGuid().ToString("N") + ".png");
                using (var image = SKImage.FromBitmap(bitmap))
                using (var data = image.Encode(SKEncodedImageFormat.Png, 100))
                    File.WriteAllBytes(path, data.ToArray());
                return path;
            }
        }

        /// <summary>With the Lector switch on, tapping the code entry opens the scanner page; the image's code comes back into the entry.</summary>
        void Scan(string image, string expected)
        {
            Do("ToggledBarCode = on");
            var shown = Do("tap entryBardCode");
            Assert.True(shown.Contains("=== "), shown);
            Assert.IsType<DrameVia.Views.CustomScanPage>(session.CurrentPage);
            Do("1 = " + image, "tap " + Idiomas.TitEscanear);
            Assert.IsNotType<DrameVia.Views.CustomScanPage>(session.CurrentPage);
            Assert.Equal(expected, session.Find<Entry>("entryBardCode").Text);
        }

        [Fact]
        public void ScannedImagesFillTheCodesOfHoleChannelSampleAndCard()
        {
            var hole = "DDH-" + Guid.NewGuid().ToString("N").Substring(0, 6).ToUpper();
            Home("btnSondaje");
            Do("tap Agregar");
            Scan(CodeImage(BarcodeFormat.QR_CODE, hole), hole);

            var channel = "CH-" + Guid.NewGuid().ToString("N").Substring(0, 8).ToUpper();
            Home("btnCanal");
            Do("tap Agregar", "wait 1");
            Scan(CodeImage(BarcodeFormat.CODE_128, channel), channel);
            // The channel saved (typed fields), then a sample of its Assay screen, scanned.
            Do("select ddlMetodoCalculo Coordenadas de superficie", "select ddlOrigen Superficie", "select ddlVeta Veta Ana");
            foreach (var (label, value) in new[] { (Idiomas.TitEste, "812000"), (Idiomas.TitNorte, "8654000"), (Idiomas.TitCota, "3400"), (Idiomas.TitAzimutBuzVeta, "45"), (Idiomas.TitAnguloBuzVeta, "60"), (Idiomas.TitAnchoLabor, "3"), (Idiomas.TitAnchoDeVeta, "1.2") })
                Do(At(label) + " = " + value);
            Assert.Contains(Idiomas.TitCollar, Do("tap Guardar"));
            Do("Ok");
            Do(At(Idiomas.TitOpciones) + " = Assay", "wait 1", "tap Agregar", "wait 1");
            var sample = new Random().Next(100000000, 999999999).ToString();
            Scan(CodeImage(BarcodeFormat.QR_CODE, sample), sample);

            var card = new Random().Next(100000000, 999999999).ToString();
            Home("btnTarjetas");
            Do("tap Agregar", "select ddlTipoTarjeta Roca");
            Scan(CodeImage(BarcodeFormat.CODE_128, card), card);
        }

        /// <summary>The GPS toolbar item: the position typed for the stand-in, the answer to its prompt.</summary>
        string Gps(string position) => Do("tap GPS", position, "wait 1");

        void AssertUtmAtCentralMeridian()
        {
            // 45° N on the central meridian of zone 18 (75° W), WGS 84: E = 500000, N = 0.9996 × meridian arc = 4982950.40.
            Assert.Equal(500000, double.Parse(Under(Idiomas.TitEste).Text, CultureInfo.CurrentCulture), 2);
            Assert.Equal(4982950.40, double.Parse(Under(Idiomas.TitNorte).Text, CultureInfo.CurrentCulture), 2);
            Assert.Equal(100, double.Parse(Under(Idiomas.TitCota).Text, CultureInfo.CurrentCulture), 2);
        }

        [Fact]
        public void GpsFillsUtmCoordinatesOnChannelAndCardHeadersAndNeedsTheDatumEllipsoid()
        {
            Home("btnCanal");
            Do("tap Agregar", "wait 1", "select ddlMetodoCalculo Coordenadas de superficie");
            Gps("45 -75 100");
            AssertUtmAtCentralMeridian();
            // The datum without ellipsoid belongs to Proyecto Norte Dos.
            Do("select ddlProyecto Proyecto Norte Dos", "wait 1", "select ddlDatum PSAD56");
            Assert.Contains(Idiomas.MsgFaltaDefinirSistCoord, Gps("45 -75 100"));
            Do("Ok");

            Home("btnTarjetas");
            Do("tap Agregar", "select ddlTipoTarjeta Roca");
            Gps("45 -75 100");
            AssertUtmAtCentralMeridian();
            // The datum without ellipsoid belongs to Proyecto Norte Dos.
            Do("select ddlProyecto Proyecto Norte Dos", "wait 1", "select ddlDatum PSAD56");
            Assert.Contains(Idiomas.MsgFaltaDefinirSistCoord, Gps("45 -75 100"));
            Do("Ok");
        }
    }
}
