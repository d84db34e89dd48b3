/*
 * Sets up a grayscale effect and a color-transform effect for a new Image, prints what Apply
 * returns in several cases, checks a clone's red balance, then disposes both effects.
 */
using System;
using System.Windows.Controls;
using CustomEffect;

namespace Example
{
	internal static class Program
	{
		/// <summary>
		/// WPF elements such as Image must be created on a single-threaded apartment thread.
		/// </summary>
		[STAThread]
		private static void Main()
		{
			Image image = new Image();

			GrayscaleBitmapEffect grayscale = new GrayscaleBitmapEffect();
			grayscale.ConvertingOption = 1;
			grayscale.MonoToneValue = 40;
			grayscale.ContrastValue = 10;
			grayscale.Brightness = 5;

			ColorTransformBitmapEffect colorTransform = new ColorTransformBitmapEffect();
			colorTransform.ColorBalanceR = 20;
			colorTransform.ColorBalanceG = -10;
			colorTransform.ColorBalanceB = 5;
			colorTransform.Density = 3;

			Console.WriteLine("Grayscale Apply(image, true): " + grayscale.Apply(image, true));
			Console.WriteLine("ColorTransform Apply(image, true): " + colorTransform.Apply(image, true));
			Console.WriteLine("Apply(null, true): " + grayscale.Apply(null, true));

			// Printing the copy's ColorBalanceR shows whether the value 20 set above carried over
			// into the clone.
			ColorTransformBitmapEffect copy = (ColorTransformBitmapEffect)colorTransform.CloneCurrentValue();
			Console.WriteLine("CloneCurrentValue ColorBalanceR: " + copy.ColorBalanceR);

			Console.WriteLine("ColorTransform Apply(image, false): " + colorTransform.Apply(image, false));
			grayscale.Dispose();
			colorTransform.Dispose();
			Console.WriteLine("Disposed both effects");
		}
	}
}
