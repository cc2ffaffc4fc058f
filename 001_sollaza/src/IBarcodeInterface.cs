/*
 * Platform hooks that render text to a barcode image stream and supply a Skia typeface.
 */
using System.IO;
using SkiaSharp;

namespace sollaza
{
	public interface IBarcodeInterface
	{
		Stream GetBarcodeStream(string text, int width, int height, int margin);

		SKTypeface GetSkiaTypefaceFromAssetFont();
	}
}
