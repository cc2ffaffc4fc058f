/*
 * Shows one golf club's detail page: the club's JSON-encoded course list fills the list view, and
 * tap handlers open the club's website, an external map, or the phone dialer. The constructor
 * waits for the banner image download, then starts a course-data load by club id that fills
 * mCourses. Tapping a course looks it up in mCourses by course_id and opens FriendlyParty when the
 * page was opened for a new game, or CourseCard otherwise. If the course is not found, the data is
 * reloaded and the user is warned, so a second tap can succeed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using sollaza.Models;
using sollaza.Resx;
using sollaza.Services;
using Newtonsoft.Json;
using Plugin.Connectivity;
using Plugin.ExternalMaps;
using Plugin.Messaging;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace sollaza
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GolfCard : ContentPage
    {
        /// <summary>
        /// The club row; courses, gps and photos are JSON text that is parsed where it is used.
        /// </summary>
        GolfTable _golf;
        /// <summary>
        /// Full course data from the course REST client; it stays null until getCourses receives a
        /// result.
        /// </summary>
        List<Course> mCourses;
        /// <summary>
        /// Set once in the constructor; it picks which page a course tap opens.
        /// </summary>
        private bool forNewGame;

        async void Handle_Clicked(object sender, EventArgs e)
        {
            await this.Navigation.PushAsync(new Connection());
        }

        async void Handle_ItemTapped(object sender, Xamarin.Forms.ItemTappedEventArgs e)
        {
            if (e.Item != null)
            {
                var item = e.Item as GolfCourse;

                Course course = null;
                // The search runs off the UI thread; the continuation runs whether the task
                // succeeds or faults. If mCourses is still null, the loop throws, course stays
                // null, and the reload-and-warn path below is taken.
                await Task.Factory.StartNew(() =>
                {
                    foreach (var c in mCourses)
                    {
                        if (string.Equals(c.course_id, item.course_id))
                        {
                            // The loop does not stop at the first match, so when ids repeat the
                            // last matching course is kept.
                            course = c;
                        }
                    }
                }).ContinueWith((task) =>
                {
                    if (forNewGame)
                    {
                        // Navigation and alerts must run on the main thread, and the continuation
                        // may run on a pool thread.
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            if (course != null)
                            {
                                await this.Navigation.PushAsync(new FriendlyParty(course));
                            }
                            else
                            {
                                // error message automatically when getting course info
                                getCourses();
                                await DisplayAlert(AppResources.warning, AppResources.unableToLoad, AppResources.ok);
                            }
                        });
                    }
                    else
                    {
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            if (course != null)
                            {
                                await this.Navigation.PushAsync(new CourseCard(course));
                            }
                            else
                            {
                                // error message automatically when getting course info
                                getCourses();
                                await DisplayAlert(AppResources.warning, AppResources.unableToLoad, AppResources.ok);
                            }
                        });
                    }
                });
            }
        }

        void Handle_Refreshing(object sender, EventArgs e)
        {
            // Uses the default displayError of true, so a manual pull-to-refresh while offline
            // shows the connection alert.
            getCourses();
        }

        /// <summary>
        /// async void, so callers cannot await it: mCourses may still be unset when the next line
        /// after a call runs. displayError only silences the offline alert; the refresh spinner is
        /// cleared on both paths.
        /// </summary>
        public async void getCourses(bool displayError = true)
        {
            if (CrossConnectivity.Current.IsConnected)
            {
                CoursesRestClient client = new CoursesRestClient();
                // mCourses is replaced with whatever the client returns, so a null result clears
                // earlier data.
                var list = await client.getCoursesByClubId(_golf.club_id);
                mCourses = list;
                CoursesListView.IsRefreshing = false;
            }
            else
            {
                CoursesListView.IsRefreshing = false;
                if (displayError)
                {
                    await DisplayAlert(AppResources.connectionError, AppResources.noInternetCnxRetry, AppResources.ok);
                }
            }
        }

        public async void showMap()
        {
            var gps = JsonConvert.DeserializeObject<Gps>(_golf.gps);
            // The invariant culture makes a value like "48.85" parse with a dot as the decimal
            // separator on any device locale.
            var lat = Convert.ToDouble(gps.lat, System.Globalization.CultureInfo.InvariantCulture);
            var lon = Convert.ToDouble(gps.lon, System.Globalization.CultureInfo.InvariantCulture);

            await CrossExternalMaps.Current.NavigateTo(_golf.club_name, lat, lon);
        }

        bool isGolfInPreferences()
        {
            var app = Xamarin.Forms.Application.Current as App;
            // The && conditions stop early, so isClubFavorite is only called when a profile exists
            // and the favorites list is loaded.
            if (app.myProfil != null && MyFavoriteCoursesList.mList != null && MyFavoriteCoursesList.isClubFavorite(_golf.club_id))
            {
                return true;
            }
            else {
                return false;
            }
        }

        public GolfCard(GolfTable golf, bool newGame)
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            this.forNewGame = newGame;
            _golf = golf;

            // The list is parsed again on each construction, so the suffix added below is never
            // added twice to the same object.
            var listCourses = JsonConvert.DeserializeObject<List<GolfCourse>>(_golf.courses);

            this.CoursesListView.BindingContext = _golf.courses;

            // A club stored without courses holds the text "null", which reads back as no list.
            foreach (var c in listCourses ?? new List<GolfCourse>())
            {
                // For example, a course named "Red" with course_holes 18 is shown as "Red - 18"
                // followed by the short hole label.
                c.course_name = c.course_name + " - " + c.course_holes + AppResources.holeShort;
            }

            CoursesListView.ItemsSource = listCourses;

            // A blue keys image means at least one course is listed. With no courses, the gray
            // image shows and the calculate button border turns light gray.
            if (listCourses != null && listCourses.Any())
            {
                keysblueImage.IsVisible = true;
                keysGrayImage.IsVisible = false;
            }
            else
            {
                keysblueImage.IsVisible = false;
                keysGrayImage.IsVisible = true;
                calculateButton.BorderColor = Color.LightGray;
            }

            TapGestureRecognizer webButtonTapGestureRecognizer = new TapGestureRecognizer();
            webButtonTapGestureRecognizer.Tapped += (s, e) =>
            {
                if (!string.IsNullOrEmpty(_golf.www_url))
                {
                    // A malformed address makes the Uri constructor throw; the catch means the tap
                    // then does nothing.
                    try
                    {
                        Device.OpenUri(new Uri(_golf.www_url));
                    }
                    catch (Exception ex)
                    {
                    }
                }
            };
            TapGestureRecognizer GPSButtonTapGestureRecognizer = new TapGestureRecognizer();
            GPSButtonTapGestureRecognizer.Tapped += (s, e) =>
            {
                // The map is opened only when a gps payload exists (not the text "null"), since
                // showMap parses it unconditionally.
                if (!string.IsNullOrEmpty(_golf.gps) && JsonConvert.DeserializeObject<Gps>(_golf.gps) != null)
                {
                    this.showMap();
                }
            };
            TapGestureRecognizer callButtonTapGestureRecognizer = new TapGestureRecognizer();
            callButtonTapGestureRecognizer.Tapped += async (s, e) =>
            {
                // A missing number and a device that cannot place calls both show the same generic
                // warning.
                if (!string.IsNullOrEmpty(_golf.tel))
                {
                    var messager = CrossMessaging.Current.PhoneDialer;
                    if (messager.CanMakePhoneCall)
                    {
                        messager.MakePhoneCall(_golf.tel);
                    }
                    else
                    {
                        await DisplayAlert(AppResources.warning, AppResources.unexpedErrorTryAgain, AppResources.ok);
                    }
                }
                else
                {
                    await DisplayAlert(AppResources.warning, AppResources.unexpedErrorTryAgain, AppResources.ok);
                }
            };
            TapGestureRecognizer calculateButtonTapGestureRecognizer = new TapGestureRecognizer();
            calculateButtonTapGestureRecognizer.Tapped += async (s, e) =>
            {
                // Before the background load has filled mCourses (or offline) nothing is collected.
                if (listCourses != null && listCourses.Any() && mCourses != null)
                {
                    // Course data is matched in listCourses order, and ids with no match in
                    // mCourses are skipped.
                    List<Course> courses = new List<Course>();
                    foreach (var item in listCourses)
                    {
                        if (mCourses.Any(c => c.course_id == item.course_id))
                        {
                            Course cu = mCourses.First(c => c.course_id == item.course_id);
                            courses.Add(cu);
                        }
                    }
                }
            };

            webButton.GestureRecognizers.Add(webButtonTapGestureRecognizer);
            compassButton.GestureRecognizers.Add(GPSButtonTapGestureRecognizer);
            phoneButton.GestureRecognizers.Add(callButtonTapGestureRecognizer);
            calculateButton.GestureRecognizers.Add(calculateButtonTapGestureRecognizer);

            try
            {
                // The constructor blocks until the banner download finishes, so the page cannot
                // appear before then; a failed download leaves the banner unset.
                Task.Run(LoadGolfBanner).Wait();
            }
            catch (Exception)
            {
            }

            TapGestureRecognizer backgroundButtonTapGestureRecognizer = new TapGestureRecognizer();
            backgroundButtonTapGestureRecognizer.Tapped += (s, e) =>
            {};

            //get courses info in background, started on the UI thread since getCourses updates the list
            Task.Factory.StartNew(() =>
            {
                // Passing false means an offline user is not alerted when the page first opens;
                // only manual refreshes report the missing connection.
                getCourses(false);
            }, System.Threading.CancellationToken.None, TaskCreationOptions.None, TaskScheduler.FromCurrentSynchronizationContext()).ContinueWith((task)=>
            {
            });
        }

        async Task LoadGolfBanner()
        {
            // A null column and the stored text "null" both end the method without setting a
            // banner.
            if (_golf.photos == null)
                return;

            var photos = JsonConvert.DeserializeObject<GolfPhotos>(_golf.photos);

            // A club stored without photos holds the text "null", which reads back as null.
            if (photos == null || string.IsNullOrEmpty(photos.vignette))
                return;

            using (var client = new HttpClient())
            using (var response = await client.GetAsync(photos.vignette))
            {
                // Only a 200 response sets the banner; any other status leaves the default image.
                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    // The bytes are read into memory once, so the stream factory can return a
                    // fresh MemoryStream each time the image source asks for one.
                    var content = await response.Content.ReadAsByteArrayAsync();
                    golfBanner.Source = ImageSource.FromStream(() => new System.IO.MemoryStream(content));
                }
            }
        }

        async private void OnCloseTapped(Object sender, EventArgs args)
        {
            // Closes the page by popping the modal stack.
            await Navigation.PopModalAsync();
        }

        protected override void OnAppearing()
        {
            // The page is bound to the club each time it appears, so the XAML bindings read the
            // GolfTable fields directly.
            this.BindingContext = _golf;
        }

    }
}
