/*
 * Keeps a course's favorite icon in step with the signed-in user's favorites, which are cached in
 * Models.MyFavoriteCoursesList. initFavoriteImage sets the icon's visibility and its on or off
 * picture once. favoriteImageTouchAction returns a tap recognizer that checks the same cached list
 * on each tap to choose between removing and adding the favorite through the REST client. The
 * picture and the cached list change only when the server call succeeds; a failure shows a warning
 * alert instead.
 */
using SkiaSharp;
using SkiaSharp.Views.Forms;
using System;
using Xamarin.Forms;

namespace sollaza.Util
{
    public static class FavoritesHelper
    {
        /// <summary>
        /// Answers from the cached list alone, with no server call, so the result is only as
        /// current as the last list load or local delete.
        /// </summary>
        public static Boolean isCourseInPreferences(App app, String club_id, String course_id)
        {
            return Models.MyFavoriteCoursesList.isCourseFavorite(club_id, course_id);
        }

        public static void initFavoriteImage(Xamarin.Forms.Image image, String club_id, String course_id)
        {
            App app = Xamarin.Forms.Application.Current as App;
            // A signed-out user gets a hidden icon rather than an off picture, so there is nothing
            // to tap.
            if (app.isUserConnected)
            {
                image.IsVisible = true;
                //Check favorites
                if (isCourseInPreferences(app, club_id, course_id))
                {
                    image.Source = new FileImageSource { File = "favon.png" };
                }
                else
                {
                    image.Source = new FileImageSource { File = "favoff.png" };
                }
            }
            else
            {
                image.IsVisible = false;
            }
        }

        public static Xamarin.Forms.TapGestureRecognizer favoriteImageTouchAction(Xamarin.Forms.Image image, String club_id, String course_id)
        {
            App app = Xamarin.Forms.Application.Current as App;

            var tapAction = new Xamarin.Forms.TapGestureRecognizer();
            // The favorite state is read at tap time, not when the recognizer is built, so
            // repeated taps alternate between remove and add as the cached list changes.
            tapAction.Tapped += (s, e) =>
            {
                if (isCourseInPreferences(app, club_id, course_id))
                {
                    //Unlike
                    Services.FavoriteCourseRestClient favoriteClient = new Services.FavoriteCourseRestClient();
                    //Retrieve favorite course id
                    long res = Models.MyFavoriteCoursesList.getFavCourseId(club_id, course_id);
                    // A zero id means no matching entry was found in the cached list, and the tap
                    // then does nothing.
                    if (res != 0)
                    {
                        // The awaited calls run on the main thread because they set the image
                        // source and show alerts, both of which touch the UI.
                        System.Threading.Tasks.Task.Factory.StartNew(() =>
                             Xamarin.Forms.Device.BeginInvokeOnMainThread(async () =>
                             {

                                 Boolean resp = await favoriteClient.removeFavoriteCourse(res);
                                 if (!resp)
                                     await app.MainPage.DisplayAlert(Resx.AppResources.warning, Resx.AppResources.favoriteRemoveError,
                                              Resx.AppResources.ok); 
                                 else  
                                 {
                                  image.Source = new FileImageSource { File = "favoff.png" };
                                  // Only the local entry is dropped; unlike the add branch, the
                                  // list is not reloaded from the server.
                                  Models.MyFavoriteCoursesList.deleteFavorite(res); 
                                 }
                             }));

                    }
                }
                else
                {
                    //Like
                    Services.FavoriteCourseRestClient favoriteClient = new Services.FavoriteCourseRestClient();
                    System.Threading.Tasks.Task.Factory.StartNew(() =>
                    Xamarin.Forms.Device.BeginInvokeOnMainThread(async () =>
                    {
                        Models.FavoriteCourse retFavCourse = await favoriteClient.addFavoriteCourse(club_id, course_id);
                        if (retFavCourse == null)
                            await app.MainPage.DisplayAlert(Resx.AppResources.warning, Resx.AppResources.favoriteAddError,
                                              Resx.AppResources.ok); 
                        else { 
                            image.Source = new FileImageSource { File = "favon.png" };
                            favoriteClient = new Services.FavoriteCourseRestClient();
                            // The cached list is replaced by a fresh server copy rather than
                            // extended with the returned course, so later taps see the new
                            // favorite.
                            Models.MyFavoriteCoursesList.mList = await favoriteClient.getFavoriteCourses();
                        }
    }));
                }
            };
            return (tapAction);
        }
    }
}
