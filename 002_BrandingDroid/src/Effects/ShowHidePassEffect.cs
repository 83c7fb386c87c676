/*
 * Adds a show/hide toggle to password entries. The effect puts an eye icon at the end of the
 * native EditText and installs a touch listener. On each tap released over that icon, the listener
 * switches masking on or off and swaps the icon: eye_24 while masked, eye_off_24 while the text is
 * visible.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Android.Text;
using Android.Text.Method;
using Android.Util;
using Android.Widget;
using Android.Graphics;
using Android.Runtime;
using Android.Content;
using Android.Views.InputMethods;
using Branding.Droid.Effects;

[assembly: ResolutionGroupName("Showhide")]
[assembly: ExportEffect(typeof(ShowHidePassEffect), "ShowHideEffect")]

namespace Branding.Droid.Effects
{ 
    public class ShowHidePassEffect : PlatformEffect
    {
        protected override void OnAttached()
        {
            this.ConfigureControl();
        }

        protected override void OnDetached() { }

        private void ConfigureControl()
        {
            // Assumes the control is an EditText, so the effect fits only Entry-like elements.
            var entry = (EditText)Control;

            entry.SetCompoundDrawablesRelativeWithIntrinsicBounds(0, 0, Resource.Drawable.eye_24, 0);
			entry.SetOnTouchListener(new OnDrawableTouchListener());
        }
    }
	/// <summary>
	/// Handles only the release of a touch over the end icon. All other touches are left to the
	/// EditText's normal handling.
	/// </summary>
	public class OnDrawableTouchListener : Java.Lang.Object, Android.Views.View.IOnTouchListener
	{

		public bool OnTouch(Android.Views.View v, Android.Views.MotionEvent e)
		{
			if (v is EditText && e.Action == Android.Views.MotionEventActions.Up)
			{
				EditText et = ((EditText)v);
				// The tap counts only when it lands within the end drawable's width from the field's
				// own right edge; index 2 is the right compound drawable.
				if (e.GetX() >= (et.Width - et.GetCompoundDrawables()[2].Bounds.Width()))
				{
					// A null transformation method means the text is shown in plain form, so this
					// tap masks it again.
					if (et.TransformationMethod == null)
					{
						et.TransformationMethod = PasswordTransformationMethod.Instance;
						et.SetCompoundDrawablesRelativeWithIntrinsicBounds(0, 0, Resource.Drawable.eye_24, 0);
					}
					else
					{
						et.TransformationMethod = null;
						et.SetCompoundDrawablesRelativeWithIntrinsicBounds(0, 0, Resource.Drawable.eye_off_24, 0);
					}
					// Consumes the release on the icon, so the tap toggles visibility without the
					// field handling it as well. Returning false elsewhere keeps normal behavior
					// such as cursor placement.
					return true;
				}
			}
			return false;
		}
	}
}
