/*
 * Wraps six integer settings (contrast, three color-balance channels, density and brightness) as a
 * WPF BitmapEffect, each stored in a dependency property registered in the static constructor. WPF
 * gets a native handle from CreateUnmanagedEffect and hands it to UpdateUnmanagedPropertyState,
 * which writes every current value to that handle under a string key. The Freezable overrides
 * carry the six values onto new instances when the effect is cloned or frozen. Apply attaches this
 * instance to, or removes any effect from, a UIElement and reports success as a bool.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media.Effects;

namespace CustomEffect
{
	public class ColorTransformBitmapEffect : BitmapEffect, IDisposable
	{
		/// <summary>
		/// Dependency property identifiers stay null until the static constructor runs, which
		/// happens before any instance or static member of the class is first used.
		/// </summary>
		public static DependencyProperty ContrastValueProperty;

		public static DependencyProperty ColorBalanceRProperty;

		public static DependencyProperty ColorBalanceGProperty;

		public static DependencyProperty ColorBalanceBProperty;

		public static DependencyProperty DensityProperty;

		public static DependencyProperty BrightnessProperty;

		/// <summary>
		/// Assigned in the static constructor before the registrations; the Brightness registration
		/// reads defaultBrightness as its metadata default.
		/// </summary>
		private static int defaultContrastValue;

		private static int defaultColorBalanceR;

		private static int defaultColorBalanceG;

		private static int defaultColorBalanceB;

		private static int defaultDensity;

		private static int defaultBrightness;

		public int ContrastValue
		{
			get
			{
				// GetValue returns the effective value, so an unset property reads as its
				// registered default; the cast to int holds because each property is registered
				// with type int.
				return (int)GetValue(ContrastValueProperty);
			}
			set
			{
				SetValue(ContrastValueProperty, value);
			}
		}

		public int ColorBalanceR
		{
			get
			{
				return (int)GetValue(ColorBalanceRProperty);
			}
			set
			{
				SetValue(ColorBalanceRProperty, value);
			}
		}

		public int ColorBalanceG
		{
			get
			{
				return (int)GetValue(ColorBalanceGProperty);
			}
			set
			{
				SetValue(ColorBalanceGProperty, value);
			}
		}

		public int ColorBalanceB
		{
			get
			{
				return (int)GetValue(ColorBalanceBProperty);
			}
			set
			{
				SetValue(ColorBalanceBProperty, value);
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

		public ColorTransformBitmapEffect()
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
		/// A value set on a dependency property reaches the native effect only when this method
		/// runs and copies it across by key.
		/// </summary>
		protected override void UpdateUnmanagedPropertyState(SafeHandle unmanagedEffect)
		{
			// With nothing set, this sends 0 for contrast, the three balances and density, and the
			// Brightness line sends 2 from its metadata default.
			BitmapEffect.SetValue(unmanagedEffect, "ContrastValue", ContrastValue);
			BitmapEffect.SetValue(unmanagedEffect, "ColorBalance_R", ColorBalanceR);
			BitmapEffect.SetValue(unmanagedEffect, "ColorBalance_G", ColorBalanceG);
			BitmapEffect.SetValue(unmanagedEffect, "ColorBalance_B", ColorBalanceB);
			BitmapEffect.SetValue(unmanagedEffect, "Density", Density);
			BitmapEffect.SetValue(unmanagedEffect, "Brightness", Brightness);
		}

		/// <summary>
		/// Freezable cloning creates the blank copy through this method, so it must return this
		/// exact type or the cast in CloneCore throws.
		/// </summary>
		protected override Freezable CreateInstanceCore()
		{
			return new ColorTransformBitmapEffect();
		}

		/// <summary>
		/// The base call copies the source values first. The assignments after it then replace
		/// them with the source's values on the clone.
		/// </summary>
		protected override void CloneCore(Freezable sourceFreezable)
		{
			// The cast throws InvalidCastException if the source is any other Freezable type.
			ColorTransformBitmapEffect source = (ColorTransformBitmapEffect)sourceFreezable;
			base.CloneCore(sourceFreezable);
			ContrastValue = source.ContrastValue;
			ColorBalanceR = source.ColorBalanceR;
			ColorBalanceG = source.ColorBalanceG;
			ColorBalanceB = source.ColorBalanceB;
			Density = source.Density;
			Brightness = source.Brightness;
		}

		/// <summary>
		/// Same order as CloneCore: the base call copies the values, then the source's values
		/// are set on the copy.
		/// </summary>
		protected override void GetCurrentValueAsFrozenCore(Freezable sourceFreezable)
		{
			ColorTransformBitmapEffect source = (ColorTransformBitmapEffect)sourceFreezable;
			base.GetCurrentValueAsFrozenCore(sourceFreezable);
			ContrastValue = source.ContrastValue;
			ColorBalanceR = source.ColorBalanceR;
			ColorBalanceG = source.ColorBalanceG;
			ColorBalanceB = source.ColorBalanceB;
			Density = source.Density;
			Brightness = source.Brightness;
		}

		/// <summary>
		/// Only the base copy runs here; no property is set again afterwards as in the other copy
		/// overrides.
		/// </summary>
		protected override void CloneCurrentValueCore(Freezable sourceAnimatable)
		{
			base.CloneCurrentValueCore(sourceAnimatable);
		}

		/// <summary>
		/// Returns the base clone typed as BitmapEffect, so callers cast back to
		/// ColorTransformBitmapEffect to reach the six properties.
		/// </summary>
		public BitmapEffect Clone()
		{
			return base.Clone();
		}

		public BitmapEffect CloneCurrentValue()
		{
			return base.CloneCurrentValue();
		}

		/// <summary>
		/// U1 marshals the return value and the flag as one byte each when the method is reached
		/// through interop.
		/// </summary>
		[return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
		public bool Apply(UIElement element, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)] bool bEffect)
		{
			// A null element throws NullReferenceException on the assignment, which the catch
			// turns into false; any other exception from setting BitmapEffect is handled the same
			// way.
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
		/// The registration names use underscores to match the native keys. Brightness takes its
		/// default field's value through metadata; every other property defaults to 0.
		/// </summary>
		static ColorTransformBitmapEffect()
		{
			// The defaults are assigned before the registrations so that defaultBrightness already
			// holds 2 when the Brightness metadata is built from it.
			defaultBrightness = 2;
			defaultDensity = 0;
			defaultColorBalanceB = 0;
			defaultColorBalanceG = 0;
			defaultColorBalanceR = 0;
			defaultContrastValue = 0;
			ContrastValueProperty = DependencyProperty.Register("ContrastValue", typeof(int), typeof(ColorTransformBitmapEffect));
			ColorBalanceRProperty = DependencyProperty.Register("ColorBalance_R", typeof(int), typeof(ColorTransformBitmapEffect));
			ColorBalanceGProperty = DependencyProperty.Register("ColorBalance_G", typeof(int), typeof(ColorTransformBitmapEffect));
			ColorBalanceBProperty = DependencyProperty.Register("ColorBalance_B", typeof(int), typeof(ColorTransformBitmapEffect));
			DensityProperty = DependencyProperty.Register("Density", typeof(int), typeof(ColorTransformBitmapEffect));
			BrightnessProperty = DependencyProperty.Register("Brightness", typeof(int), typeof(ColorTransformBitmapEffect), new PropertyMetadata(defaultBrightness));
		}
	}
}
