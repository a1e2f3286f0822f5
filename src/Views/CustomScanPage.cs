// Stands in for the phone camera scanner (the ZXing scanner page the Lector switch opened): this
// machine has no camera, so the "camera" is an image file whose path is typed here. Its pixels are
// read with SkiaSharp and the bar code or QR code in them is decoded with ZXing.Net.
using System;
using System.IO;
using DrameVia.Helpers;
using SkiaSharp;
using Xamarin.Forms;
using ZXing;

namespace DrameVia.Views
{
    public class CustomScanPage : ContentPage
    {
        /// <summary>
        /// Raised once with the decoded text, just before the page closes itself.
        /// </summary>
        public event Action<string> onResult;

        readonly Entry entryRutaImagen;
        bool leido;

        public CustomScanPage()
        {
            Title = Idiomas.TitLector;

            entryRutaImagen = new Entry { Placeholder = Idiomas.TitRutaImagenCodigo };
            var btnEscanear = new Button { Text = Idiomas.TitEscanear };
            btnEscanear.Clicked += Escanear_Clicked;

            Content = new StackLayout
            {
                Padding = 20,
                Children = { entryRutaImagen, btnEscanear }
            };
        }

        async void Escanear_Clicked(object sender, EventArgs e)
        {
            // A second tap while the page is closing must not send the code twice.
            if (leido) return;

            string codigo = LeerCodigo(entryRutaImagen.Text);
            if (codigo == null)
            {
                await DisplayAlert(Idiomas.TitPelbefenError, string.Format(Idiomas.MsgCodigoNoLeido, entryRutaImagen.Text), Idiomas.MsgOk);
                return;
            }

            leido = true;
            onResult?.Invoke(codigo);
            await Navigation.PopAsync();
        }

        /// <summary>
        /// The text of the first code found in the image file, or null when the path is empty, is
        /// not an image or holds no readable code.
        /// </summary>
        static string LeerCodigo(string ruta)
        {
            if (string.IsNullOrWhiteSpace(ruta)) return null;
            ruta = ruta.Trim().Trim('"', '\'');

            try
            {
                if (!File.Exists(ruta)) return null;

                using (var bitmap = SKBitmap.Decode(ruta))
                {
                    if (bitmap == null) return null;

                    // Pixels gives every pixel as a colour whatever the file's format, so the bytes
                    // are laid out here in the BGRA order ZXing is told about.
                    SKColor[] pixels = bitmap.Pixels;
                    var bgra = new byte[pixels.Length * 4];
                    for (int i = 0; i < pixels.Length; i++)
                    {
                        bgra[i * 4] = pixels[i].Blue;
                        bgra[i * 4 + 1] = pixels[i].Green;
                        bgra[i * 4 + 2] = pixels[i].Red;
                        bgra[i * 4 + 3] = pixels[i].Alpha;
                    }

                    var reader = new BarcodeReaderGeneric { AutoRotate = true };
                    reader.Options.TryHarder = true;
                    var result = reader.Decode(new RGBLuminanceSource(bgra, bitmap.Width, bitmap.Height, RGBLuminanceSource.BitmapFormat.BGRA32));
                    return result?.Text;
                }
            }
            catch (Exception)
            {
                // An unreadable path or file is reported like an image without a code.
                return null;
            }
        }
    }
}
