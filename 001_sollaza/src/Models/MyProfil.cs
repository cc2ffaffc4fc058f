/*
 * Keeps the signed-in player's profile in memory (licence, index and level history, tee times,
 * results, competitions, personal space, friendly games and links) and fills it from one REST
 * client per section. loadMyProfil fetches every section in turn, each in its own try block, so a
 * failure or null reply leaves that section's earlier value and the later fetches still run. The
 * update methods refresh single sections on the same pattern. isValidUserAccess turns the licence
 * and the two access flags into a yes/no answer and stores it on the running App, where later
 * reads fall back to it when no licence is loaded.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using sollaza.Services;
using System.Threading.Tasks;
using Plugin.Connectivity;
using sollaza.Utils;
using Plugin.DeviceInfo;
using System.Net.Http;
using PCLStorage;
using Plugin.Settings;
using Plugin.Settings.Abstractions;

namespace sollaza.Models
{
    /// <summary>
    /// A mutable holder whose properties stay null until a load or update call fills them, so
    /// callers must handle null sections.
    /// </summary>
    public class MyProfil
    {

        /// <summary>
        /// Reset to false at the start of every loadMyProfil call and read by isValidUserAccess.
        /// </summary>
        public bool fullAccessProvided = false;
        public bool isSollaZaAccessUser = false;

        public Licence myLicence { get; set; }

        public IndexAndLevelHistory myHistory { get; set; }

        public List<TeeTime> myTeeTimes { get; set; }
        public List<GolfResult> myResults { get; set; }
        public List<Competition> myCompetitions { get; set; }
        public MySpace mySpace { get; set; }
        public HistoIndex HistoIndex { get; set; }
        public HistoLevel HistoLevel { get; set; }

        public List<FriendlyGames> myFriendlyGames { get; set; }

        public ProfilUrls myUrls { get; set; }


        /// <summary>
        /// Runs the section fetches one after another, each awaited, so the whole call takes the
        /// sum of all request times.
        /// </summary>
        public async Task<int> loadMyProfil()
        {
            // The flags are cleared first, so a load that cannot restore them leaves the user
            // without full access.
            this.fullAccessProvided = false;
            this.isSollaZaAccessUser = false;

            // The installer receives this profile, unlike in updateLicence, where it gets null.
            LicenceInstaller lInstaller = new LicenceInstaller(this);
            IndexAndLevelHistoryRestClient myHisto = new IndexAndLevelHistoryRestClient();
            TeeTimesRestClient myTeeTimesClient = new TeeTimesRestClient();
            ResultsRestClient myResultsClient = new ResultsRestClient();
            CompetitionsRestClient myCompetitionsClient = new CompetitionsRestClient();
            MySpaceRestClient mySpaceClient = new MySpaceRestClient();
            HistoRestClient mHistoClient = new HistoRestClient();

            FavoriteCourseRestClient favCourseRestClient = new FavoriteCourseRestClient();
            FriendlyGamesRestClient friendlyGamesClient = new FriendlyGamesRestClient();
            MyUrlsRestClient myUrlsClient = new MyUrlsRestClient();


            int result = 0;


            try
            {
                Licence loaded = await lInstaller.getMyLicence();
                // Only when the fetch returns null and a licence from an earlier load exists are
                // the flags recomputed here; a non-null fetch leaves them as this method set them
                // at the start. If getMyLicence throws, this step is skipped and both flags stay
                // false.
                if (loaded == null && this.myLicence != null)
                {
                    // A kept licence keeps the access the installer gave it.
                    this.fullAccessProvided = lInstaller.isFullAccessProvidedForDate(this.myLicence.service_end_date);
                    this.isSollaZaAccessUser = this.myLicence.sollaza_access == 1;
                }
                this.myLicence = loaded ?? this.myLicence;

            }
            catch
            {

            }



            try
            {
                // The null-coalescing keeps the previous history when the client returns null; an
                // exception keeps it too, because the assignment never happens.
                this.myHistory = await myHisto.getMyHisto() ?? this.myHistory;
            }
            catch
            {

            }

            try
            {
                this.myTeeTimes = await myTeeTimesClient.getMyTeeTime() ?? this.myTeeTimes;
            }
            catch
            {

            }

            try
            {
                this.myResults = await myResultsClient.getMyResults() ?? this.myResults;
            }
            catch
            {

            }

            try
            {
                this.myCompetitions = await myCompetitionsClient.getMyCompetitions() ?? this.myCompetitions;
            }
            catch
            {

            }


            try
            {
                this.mySpace = await mySpaceClient.getMySpace() ?? this.mySpace;
            }
            catch
            {

            }


            try
            {
                this.HistoIndex = await mHistoClient.GetHistoIndex() ?? this.HistoIndex;
            }
            catch
            {

            }

            try
            {
                this.HistoLevel = await mHistoClient.GetHistoLevel() ?? this.HistoLevel;
            }
            catch
            {

            }

            try
            {
                // Unlike the other sections, this writes to a shared static list with no fallback,
                // so a null reply replaces the favourites for every reader of that list.
                MyFavoriteCoursesList.mList = await favCourseRestClient.getFavoriteCourses();
            }
            catch
            {

            }

            try
            {
                this.myFriendlyGames = await friendlyGamesClient.getMyFriendlyGames(0L) ?? this.myFriendlyGames;
            }
            catch
            {

            }

            try
            {
                this.myUrls = await myUrlsClient.getMyUrls() ?? this.myUrls;
            }
            catch
            {

            }



            // result is never changed above, so this always returns 0 whatever succeeded or failed.
            return result;

        }

        /// <summary>
        /// Refreshes only myLicence. The installer gets no profile, and the access flags are left
        /// as they were, so isValidUserAccess keeps using the flags from the last full load.
        /// </summary>
        public async Task updateLicence()
        {
            LicenceInstaller lInstaller = new LicenceInstaller(null);
            try
            {
                Licence alicence = await lInstaller.getMyLicence();
                if (alicence != null)
                {
                    this.myLicence = alicence;
                }

            }
            catch
            {

            }




        }


        /// <summary>
        /// A null reply or an exception keeps the current results, the same rule loadMyProfil
        /// follows.
        /// </summary>
        public async Task updateResults()
        {
            ResultsRestClient myResultsClient = new ResultsRestClient();
            try
            {
                List<GolfResult> results = await myResultsClient.getMyResults();
                if (results != null)
                {
                    this.myResults = results;
                }
            }
            catch
            {
            }




        }

        public async Task updateCompetitions()
        {
            CompetitionsRestClient myCompetitionsClient = new CompetitionsRestClient();
            try
            {

                List<Competition> temp = await myCompetitionsClient.getMyCompetitions();
                if (temp != null)
                {
                    this.myCompetitions = temp;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Unlike the other update methods, this assigns even when the fetch fails or returns null,
        /// so myFriendlyGames then becomes null.
        /// </summary>
        public async Task updateFriendlyGames()
        {
            FriendlyGamesRestClient friendlyGamesClient = new FriendlyGamesRestClient();
            List<FriendlyGames> temp = null;
            try
            {

                temp = await friendlyGamesClient.getMyFriendlyGames(0L);

            }
            catch
            {

            }
            this.myFriendlyGames = temp;
        }
        public async Task updateTeeTimes()
        {
            TeeTimesRestClient myTeeTimesClient = new TeeTimesRestClient();
            try
            {
                List<TeeTime> temp = await myTeeTimesClient.getMyTeeTime();
                if (temp != null)
                {
                    this.myTeeTimes = temp;
                }
            }
            catch
            {

            }


        }

        /// <summary>
        /// Refreshes the personal space and then the index and level history, each in its own try
        /// block, so a failure in the first does not block the second.
        /// </summary>
        public async Task updateMySpace()
        {
            MySpaceRestClient mySpaceClient = new MySpaceRestClient();

            try
            {
                MySpace tempSpace = await mySpaceClient.getMySpace();
                if (tempSpace != null)
                {
                    this.mySpace = tempSpace;

                }

            }
            catch
            {

            }

            IndexAndLevelHistoryRestClient myHisto = new IndexAndLevelHistoryRestClient();

            // and in the meantime update my histo
            try
            {
                IndexAndLevelHistory history = await myHisto.getMyHisto();
                if (history != null)
                {
                    this.myHistory = history;
                }
            }
            catch
            {

            }


        }


        /// <summary>
        /// Each read recomputes the answer, and when a licence exists, also overwrites the cached
        /// value on the App.
        /// </summary>
        public bool isValidUserAccess
        {
            get
            {

                bool response = false;
                App aApp = (Application.Current as App);

                if (myLicence != null)
                {
                    // With a licence, an SollaZa-access user gets full access only through
                    // fullAccessProvided; any other user also qualifies when license_status is 1.
                    // The result is cached on the App so later reads without a licence can reuse
                    // it.
                    response = (isSollaZaAccessUser) ? fullAccessProvided : ((myLicence.license_status == 1) || fullAccessProvided);
                    aApp.isValidUser = response;
                }
                else
                {



                    // With no licence loaded, the value cached by an earlier read is reused. If
                    // Application.Current is not an App, aApp is null, the read throws, and the
                    // catch falls back to fullAccessProvided, which is false after a load that
                    // found no licence.
                    try
                    {
                        response = aApp.isValidUser;
                    }
                    catch (Exception e)
                    {
                        string sMsg = e.Message;
                        response = fullAccessProvided;
                    }


                }


                return response;


            }

        }


    }
}
