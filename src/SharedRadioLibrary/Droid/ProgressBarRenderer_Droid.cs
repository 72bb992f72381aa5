/*
 * Registers ProgressBarRenderer_Droid as the Android renderer for Xamarin.Forms ActivityIndicator
 * elements; it adds no behavior and defers to ActivityIndicatorRenderer for setup and updates.
 */
using SharedRadioLibrary.Droid;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;


[assembly: ExportRenderer(typeof(ActivityIndicator), typeof(ProgressBarRenderer_Droid))]
namespace SharedRadioLibrary.Droid
{
	using Android.Content;



    public class ProgressBarRenderer_Droid : ActivityIndicatorRenderer
    {

        /// <summary>
        /// Passes the Android context through to the base renderer.
        /// </summary>
        public ProgressBarRenderer_Droid(Context c):base(c)
        {
        }


        protected override void OnElementChanged(ElementChangedEventArgs<ActivityIndicator> e)
        {
            base.OnElementChanged(e);
        }
    }




}
