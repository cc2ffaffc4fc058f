/*
 * Launcher activity shown with the splash theme. Each time it resumes, it waits briefly on a
 * background task and then starts MainActivity. NoHistory keeps it off the back stack, so pressing
 * back from the main screen does not return here.
 */
using Android.App;
using Android.Content.PM;
using System.Threading.Tasks;

namespace sollaza.Droid
{
    [Activity(Label = "sollaza",
				Icon = "@drawable/iconblue_full_round",
				Theme = "@style/MyTheme.Splash",
				MainLauncher = true,
				NoHistory = true,
				ScreenOrientation = ScreenOrientation.SensorPortrait)]
    public class SplashActivity : Activity
    {
        public override void OnCreate(Android.OS.Bundle savedInstanceState, Android.OS.PersistableBundle persistentState)
        {
			base.OnCreate(savedInstanceState, persistentState);

			RequestedOrientation = ScreenOrientation.Portrait;
        }

        protected override void OnResume()
        {
            base.OnResume();

            // The wait runs on a thread-pool task so OnResume returns at once and the splash theme
            // stays visible meanwhile.
            Task.Run(async () =>
            {
                await SimulateStartup();
            }).ContinueWith((task) =>
            {
                // Runs in a continuation after the delay and starts MainActivity through the
                // application context rather than this activity.
                StartActivity(new Android.Content.Intent(Android.App.Application.Context, typeof(MainActivity)));
            });
        }

        async Task SimulateStartup()
        {
            await Task.Delay(100); // Simulate a bit of startup work.
        }
    }
}
