/*
 * Exposes grayscale conversion settings as a WPF BitmapEffect: a Grayscale flag plus five integers
 * for converting option, mono tone, contrast, density and brightness, each held in a dependency
 * property registered in the static constructor. WPF obtains a native handle from
 * CreateUnmanagedEffect, and UpdateUnmanagedPropertyState writes the five integers to it by string
 * key, while Grayscale is kept only on the managed side. CloneCore and GetCurrentValueAsFrozenCore
 * copy all six values to the new instance. Apply attaches this effect to, or removes any effect
 * from, a UIElement and returns false if that throws.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media.Effects;

namespace CustomEffect
{
	public class GrayscaleBitmapEffect : BitmapEffect, IDisposable
	{
		/// <summary>
		/// Dependency property identifiers stay null until the static constructor runs, which
		/// happens before any instance or static member of the class is first used.
		/// </summary>
		public static DependencyProperty GrayscaleProperty;

		public static DependencyProperty ConvertingOptionProperty;

		public static DependencyProperty MonoToneValueProperty;

		public static DependencyProperty ContrastValueProperty;

		public static DependencyProperty DensityProperty;

		public static DependencyProperty BrightnessProperty;

		/// <summary>
		/// Assigned in the static constructor before the registrations; defaultGrayscale and
		/// defaultBrightness are read there as metadata defaults.
		/// </summary>
		private static bool defaultGrayscale;

		private static int defaultConvertingOption;

		private static int defaultContrast;

		private static int defaultDensity;

		private static int defaultBrightness;

		private static int defaultMonoTone;

		public bool Grayscale
		{
			// U1 marshals the bool as one byte when the getter or setter is reached through
			// interop.
			[return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
			get
			{
				// Unset, this reads true from the metadata default; the cast holds because the
				// property is registered as bool.
				return (bool)GetValue(GrayscaleProperty);
			}
			[param: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
			set
			{
				SetValue(GrayscaleProperty, value);
			}
		}

		public int ConvertingOption
		{
			get
			{
				return (int)GetValue(ConvertingOptionProperty);
			}
			set
			{
				SetValue(ConvertingOptionProperty, value);
			}
		}

		public int MonoToneValue
		{
			get
			{
				return (int)GetValue(MonoToneValueProperty);
			}
			set
			{
				SetValue(MonoToneValueProperty, value);
			}
		}

		public int ContrastValue
		{
			get
			{
				return (int)GetValue(ContrastValueProperty);
			}
			set
			{
				SetValue(ContrastValueProperty, value);
			}
		}

		public int Density
		{
			get
			{
				return (int)GetValue(DensityProperty);
			}
			set
			{
				SetValue(DensityProperty, value);
			}
		}

		public int Brightness
		{
			get
			{
				return (int)GetValue(BrightnessProperty);
			}
			set
			{
				SetValue(BrightnessProperty, value);
			}
		}

		public GrayscaleBitmapEffect()
		{
		}

		/// <summary>
		/// The handle returned here is the one WPF later passes to UpdateUnmanagedPropertyState.
		/// </summary>
		protected override SafeHandle CreateUnmanagedEffect()
		{
			return BitmapEffect.CreateBitmapEffectOuter();
		}

		/// <summary>
		/// With nothing set, the native effect receives ConvertingOption 0, MonoToneValue 0,
		/// ContrastValue 0, Density 0 and Brightness 2 from its metadata default.
		/// </summary>
		protected override void UpdateUnmanagedPropertyState(SafeHandle unmanagedEffect)
		{
			BitmapEffect.SetValue(unmanagedEffect, "ConvertingOption", ConvertingOption);
			BitmapEffect.SetValue(unmanagedEffect, "MonoToneValue", MonoToneValue);
			BitmapEffect.SetValue(unmanagedEffect, "ContrastValue", ContrastValue);
			BitmapEffect.SetValue(unmanagedEffect, "Density", Density);
			BitmapEffect.SetValue(unmanagedEffect, "Brightness", Brightness);
		}

		/// <summary>
		/// Freezable cloning creates the blank copy through this method, so it must return this
		/// exact type or the casts in the copy overrides throw.
		/// </summary>
		protected override Freezable CreateInstanceCore()
		{
			return new GrayscaleBitmapEffect();
		}

		protected override void CloneCore(Freezable sourceFreezable)
		{
			// The cast throws InvalidCastException if the source is any other Freezable type.
			GrayscaleBitmapEffect source = (GrayscaleBitmapEffect)sourceFreezable;
			// The base call copies the source's property values. The assignments after it then
			// set the source's values again on the new instance.
			base.CloneCore(sourceFreezable);
			Grayscale = source.Grayscale;
			ConvertingOption = source.ConvertingOption;
			ContrastValue = source.ContrastValue;
			Density = source.Density;
			Brightness = source.Brightness;
			MonoToneValue = source.MonoToneValue;
		}

		protected override void GetCurrentValueAsFrozenCore(Freezable sourceFreezable)
		{
			GrayscaleBitmapEffect source = (GrayscaleBitmapEffect)sourceFreezable;
			// After the base copy of the frozen current values, the source's six values are set on
			// this instance in the same order as CloneCore.
			base.GetCurrentValueAsFrozenCore(sourceFreezable);
			Grayscale = source.Grayscale;
			ConvertingOption = source.ConvertingOption;
			ContrastValue = source.ContrastValue;
			Density = source.Density;
			Brightness = source.Brightness;
			MonoToneValue = source.MonoToneValue;
		}

		protected override void CloneCurrentValueCore(Freezable sourceAnimatable)
		{
			// After the base copy, Grayscale and ConvertingOption are read from this instance and
			// written back to it, so each becomes a local value on the clone; the other four
			// properties keep what the base copy set.
			base.CloneCurrentValueCore(sourceAnimatable);
			bool grayscale = Grayscale;
			Grayscale = grayscale;
			int convertingOption = ConvertingOption;
			ConvertingOption = convertingOption;
		}

		/// <summary>
		/// Returns the base clone typed as BitmapEffect, so callers cast back to
		/// GrayscaleBitmapEffect to reach the six properties.
		/// </summary>
		public BitmapEffect Clone()
		{
			return base.Clone();
		}

		public BitmapEffect CloneCurrentValue()
		{
			return base.CloneCurrentValue();
		}

		[return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
		public bool Apply(UIElement element, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)] bool bEffect)
		{
			// A null element throws NullReferenceException on the assignment, which the catch
			// turns into false; true is returned only when the assignment completes.
			try
			{
				if (bEffect)
				{
					element.BitmapEffect = this;
				}
				else
				{
					element.BitmapEffect = null;
				}
			}
			catch (Exception)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// The public Dispose calls this with true; its body is empty, so disposing changes nothing
		/// on the effect or on elements using it.
		/// </summary>
		protected virtual void Dispose([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
		{
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Grayscale and Brightness take their default fields' values through metadata; the other
		/// properties are registered without metadata, so unset values read as 0.
		/// </summary>
		static GrayscaleBitmapEffect()
		{
			// The defaults are assigned before the registrations so the Grayscale and Brightness
			// metadata are built from true and 2 rather than from the fields' initial false and 0.
			defaultMonoTone = 0;
			defaultBrightness = 2;
			defaultDensity = 0;
			defaultContrast = 0;
			defaultConvertingOption = 0;
			defaultGrayscale = true;
			GrayscaleProperty = DependencyProperty.Register("Grayscale", typeof(bool), typeof(GrayscaleBitmapEffect), new PropertyMetadata(defaultGrayscale));
			ConvertingOptionProperty = DependencyProperty.Register("ConvertingOption", typeof(int), typeof(GrayscaleBitmapEffect));
			MonoToneValueProperty = DependencyProperty.Register("MonoToneValue", typeof(int), typeof(GrayscaleBitmapEffect));
			ContrastValueProperty = DependencyProperty.Register("ContrastValue", typeof(int), typeof(GrayscaleBitmapEffect));
			DensityProperty = DependencyProperty.Register("Density", typeof(int), typeof(GrayscaleBitmapEffect));
			BrightnessProperty = DependencyProperty.Register("Brightness", typeof(int), typeof(GrayscaleBitmapEffect), new PropertyMetadata(defaultBrightness));
		}
	}
}
