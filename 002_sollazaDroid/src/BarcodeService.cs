/*
 * Gives shared code two platform resources. One is a PNG stream of a CODE 39 barcode that ZXing
 * draws onto an Android bitmap. The other is a SkiaSharp typeface loaded from a font file in the
 * app assets. Each call builds a new object, and streams are rewound so the caller can read them
 * from the start.
 */
using System;
using System.IO;
using Android.App;
using Android.Graphics;
using sollaza.Utils;
using ZXing;
using ZXing.Common;
using ZXing.Mobile;

[assembly: Xamarin.Forms.Dependency(typeof(sollaza.Droid.BarcodeService))]

namespace sollaza.Droid
{
    public class BarcodeService : IBarcodeInterface
    {
        public BarcodeService()
        {
        }

        public Stream GetBarcodeStream(string text, int width, int height, int margin)
        {
            var writer = new BarcodeWriter
            {
                Format = ZXing.BarcodeFormat.CODE_39,
                Options = new EncodingOptions
                {
                    Width = width,
                    Height = height,
                    Margin = margin
                },
                Renderer = new BitmapRenderer(),
            };

            Bitmap bitmap = writer.Write(text);
            var ms = new MemoryStream();
            bitmap.Compress(Bitmap.CompressFormat.Png, 100, ms);
            // Compress leaves the position at the end of the written bytes, so without this rewind
            // a reader would get an empty stream.
            ms.Position = 0;
            return ms;
            
        }

        public SkiaSharp.SKTypeface GetSkiaTypefaceFromAssetFont()
        {
            SkiaSharp.SKTypeface typeface;
            using (var stream = Application.Context.Assets.Open("balto-book.otf"))
            {
                MemoryStream ms = new MemoryStream();
                stream.CopyTo(ms);
                ms.Flush();
                // The asset font is copied into memory and rewound so FromStream reads it from its
                // first byte after the asset stream is closed by the using block.
                ms.Position = 0;

                typeface = SkiaSharp.SKTypeface.FromStream(ms);
            }

            return typeface;
        }
    }
}
