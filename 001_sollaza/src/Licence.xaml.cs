/*
 * Shows a licence card as two images, front and back, on a SkiaSharp canvas and flips between them
 * when tapped. OnAppearing picks one of three areas from the connection and validity flags, then
 * loads both faces. It reads them from local files named after currentUserLicence, or downloads
 * them from the profile's image URLs, draws profile text (and a barcode on the back) onto them,
 * saves them as PNG and decodes them. Fields shared by the handlers track loading, one-time
 * resizing and the running flip. Handle_Actions offers refresh, renew or duplicate and stores the
 * licence end date on App, so OnAppearing prompts once per new licence.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.Connectivity;
using sollaza.Util;
using SkiaSharp.Views.Forms;
using SkiaSharp;
using PCLStorage;
using Color = Xamarin.Forms.Color;
using Plugin.Permissions.Abstractions;
using Plugin.Permissions;
using sollaza.Resx;
using sollaza.Utils;
using sollaza.Models;
using System.Globalization;

namespace sollaza
{
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Usage", "CA2211:Les champs non constants ne doivent pas être visibles", Justification = "<En attente>")]

    public partial class Licence : ContentPage
    {
        /// <summary>
        /// When true, filesExistAsync downloads the faces even if both stored files were found.
        /// </summary>
        bool forceDownload;
        /// <summary>
        /// Set by initBitmapAsync once both faces decode. OnAppearing clears it, so the files are
        /// decoded again on each visit.
        /// </summary>
        bool isImageInitialized;
        /// <summary>
        /// Set by the paint handler once both bitmaps have been resized to the canvas width.
        /// Cleared with isImageInitialized so a new decode is resized again.
        /// </summary>
        bool isImageSizeCorrect;
        /// <summary>
        /// True from a tap until a paint at rotationValue == rotationMax, so taps during a running
        /// flip are ignored.
        /// </summary>
        bool waitingToDraw;

        IBarcodeInterface barcodeInterface;

        /// <summary>
        /// Barcode size and margin in pixels, passed to the platform barcode service for the back
        /// face.
        /// </summary>
        int barCodeWidth = 820;
        int barCodeHeight = 90;
        int barCodeMargin = 3;

        /// <summary>
        /// Current Y-axis angle in degrees, driven from 0 to rotationMax by the flip animation. A
        /// full 360 turn ends where it began, with only the face swapped.
        /// </summary>
        float rotationValue;
        int rotationMax;
        /// <summary>
        /// Face currently selected; each tap toggles it before the animation starts.
        /// </summary>
        bool isRecto;

        /// <summary>
        /// Front and back image URLs read from the profile; null means not read yet.
        /// </summary>
        Uri uriFace1, uriFace2;

        IFolder rootFolder;
        IFolder folder;
        /// <summary>
        /// Stored PNG files for the current user, or null when not found in the folder.
        /// </summary>
        IFile license_recto, license_verso;

        /// <summary>
        /// Stored names are prefixed with currentUserLicence and "_", e.g. licence "123" gives
        /// "123_license_recto.png", so each user has separate files.
        /// </summary>
        const string filename_license_recto = "license_recto.png";
        const string filename_license_verso = "license_verso.png";

        /// <summary>
        /// bitmapDisplay always refers to one of the two face bitmaps, never to a separate copy.
        /// </summary>
        SKBitmap bitmapRecto, bitmapVerso, bitmapDisplay;

        public Licence()
        {

            this.InitializeComponent();

            // Start state: front face first, full turn per flip, URLs unread. Handle_Actions
            // restores these same values after a refresh.
            this.isRecto = true;
            this.rotationMax = 360;
            this.uriFace1 = null;
            this.uriFace2 = null;
            // Platform service that produces the barcode stream and the custom font used when
            // drawing text.
            this.barcodeInterface = DependencyService.Get<IBarcodeInterface>();           
        }

        async void Handle_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new Connection());
        }


        async void OnRefreshTapped(object sender, EventArgs args)
        {
            await Handle_Actions();
        }

        /// <summary>
        /// Requires a connected user with a loaded profile. Refresh is always the first option;
        /// renew and duplicate are added only when the licence carries the matching URL.
        /// </summary>
        async Task Handle_Actions()
        {
            App application = (Xamarin.Forms.Application.Current as App);

            if (!application.isUserConnected || application.myProfil == null)
            {
                await DisplayAlert(AppResources.warning, AppResources.serviceReservedMsg, AppResources.ok);
                return;
            }

            try
            {
                List<string> options = new List<string>();
                options.Add(AppResources.refreshLicense);

                if (application.myProfil != null && application.myProfil.myLicence != null &&
                    application.myProfil.myLicence.actions != null && !string.IsNullOrEmpty(application.myProfil.myLicence.actions.renew_url))
                {
                    options.Add(AppResources.renewLicence);
                }

                if (application.myProfil != null && application.myProfil.myLicence != null &&
                   application.myProfil.myLicence.actions != null && !string.IsNullOrEmpty(application.myProfil.myLicence.actions.duplicata_url))
                {
                    options.Add(AppResources.orderLicenceDuplicata);
                }


                // With neither URL present, refresh is the only choice, so it runs at once without
                // an action sheet.
                if (options.Count == 1 && options[0] == AppResources.refreshLicense)
                {
                    //user choose refresh license
                    if (refreshingImageLayoutArea.IsVisible)
                    {
                        return;
                    }

                    refreshingImageLayoutArea.IsVisible = true;

                    try
                    {
                        await application.LoadProfilAndLicense();
                    }
                    finally
                    {
                        // A failed reload hides the overlay too, so a later refresh is not refused.
                        refreshingImageLayoutArea.IsVisible = false;
                    }

                    // Clearing the URLs makes loadUriFromProfil read them again from the reloaded
                    // profile.
                    isRecto = true;
                    rotationMax = 360;
                    uriFace1 = null;
                    uriFace2 = null;

                    // Called directly to rerun the area choice and image loading with the new
                    // profile.
                    OnAppearing();

                    // Storing the end date marks this licence as seen, so the new-licence check in
                    // OnAppearing stops firing for it.
                    UpdateValidityEndDate();

                    return;
                }

                // Returns the title of the chosen option, or the cancel label when the sheet is
                // dismissed; a cancel matches neither branch below.
                var action = await DisplayActionSheet(AppResources.yourChoice, null, AppResources.cancelBtn, options.ToArray());

                if (action == AppResources.refreshLicense)
                {
                    //user choose refresh license

                    if (refreshingImageLayoutArea.IsVisible)
                    {
                        return;
                    }

                    refreshingImageLayoutArea.IsVisible = true;

                    try
                    {
                        await application.LoadProfilAndLicense();
                    }
                    finally
                    {
                        // A failed reload hides the overlay too, so a later refresh is not refused.
                        refreshingImageLayoutArea.IsVisible = false;
                    }

                    isRecto = true;
                    rotationMax = 360;
                    uriFace1 = null;
                    uriFace2 = null;

                    OnAppearing();

                    UpdateValidityEndDate();

                }
                else
                {
                    if (action == AppResources.renewLicence)
                    {
                        //go to url to renew license
                        try
                        {
                            // A malformed URL throws from the Uri constructor; the empty catch
                            // just leaves the page as it was.
                            Device.OpenUri(new Uri(application.myProfil.myLicence.actions.renew_url));
                        }
                        catch { }
                    }
                    else if (action == AppResources.orderLicenceDuplicata)
                    {
                        //go to url to order a licence duplicate
                        try
                        {
                            Device.OpenUri(new Uri(application.myProfil.myLicence.actions.duplicata_url));
                        }
                        catch { }
                    }
                    // Renew, duplicate or cancel: the end date is stored too, so the new-licence
                    // prompt does not come back on every visit.
                    UpdateValidityEndDate();
                }

            }
            catch { }
        }

        /// <summary>
        /// Copies the licence end date into App, where OnAppearing compares it with the next
        /// licence. Needs myProfil and myLicence to be non-null.
        /// </summary>
        private void UpdateValidityEndDate()
        {
            App application = (Xamarin.Forms.Application.Current as App);
            application.LicenceValidityEndDate = application.myProfil.myLicence.validity_end_date;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            loadingArea.IsVisible = false;

            // Both flags are reset so the faces are decoded and resized again on each appearance.
            isImageInitialized = false;
            isImageSizeCorrect = false;

            noInternetArea.IsVisible = false;

            App application = (Xamarin.Forms.Application.Current as App);

            if (application.isUserConnected)
            {
                // A profile that denies access, or an invalid user flag on App, shows the
                // valid-licence notice instead of the card.
                if ((application.myProfil != null && !application.myProfil.isValidUserAccess) || !application.isValidUser)
                {
                    notConnectedArea.IsVisible = false;
                    connectedArea.IsVisible = false;
                    needValidLicenseArea.IsVisible = true;
                }
                else
                {
                    notConnectedArea.IsVisible = false;
                    needValidLicenseArea.IsVisible = false;
                    connectedArea.IsVisible = true;

                    // Awaited before the date check, so the card shows first and the prompt comes
                    // after it.
                    await initImagesAsync();

                    // Before the profile has loaded (offline start) only the saved card is shown.
                    if (application.myProfil == null || application.myProfil.myLicence == null)
                        return;

                    // Both dates are read as day/month/year in the fr-FR culture. Example:
                    // "31/12/2025" against a stored "31/12/2024" is later, so the prompt shows and
                    // the action flow runs.
                    string format = "dd/MM/yyyy";

                    CultureInfo provider = new CultureInfo("fr-FR");

                    DateTime currentValidityEndDate = DateTime.ParseExact(application.myProfil.myLicence.validity_end_date, format, provider);

                    // With no stored date, 01/01/2000 is used, so the first visit with any later
                    // end date triggers the prompt.
                    DateTime previousValidityEndDate = DateTime.ParseExact(!string.IsNullOrEmpty(application.LicenceValidityEndDate) ? application.LicenceValidityEndDate : "01/01/2000", format, provider);

                    if (currentValidityEndDate > previousValidityEndDate)
                    {
                        await DisplayAlert("Nouvelle licence détectée", "Nous allons mettre à jour votre licence.", "OK");
                        await Handle_Actions();
                    }
                }
            }
            else
            {
                notConnectedArea.IsVisible = true;
                connectedArea.IsVisible = false;
                needValidLicenseArea.IsVisible = false;
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // Stopping the flip when the page is left ends it on the face it was turning to, so
            // taps flip the card again when the page comes back.
            this.AbortAnimation("yRotationAnimation");
            // Setting the angle to rotationMax matches the final frame, so the next paint also
            // leaves the card flat.
            rotationValue = rotationMax;
            bitmapDisplay = this.isRecto ? bitmapRecto : bitmapVerso;
            waitingToDraw = false;
        }

        /// <summary>
        /// Reads the URLs, opens or creates the app folder, then finds or downloads both face
        /// files.
        /// </summary>
        async Task initImagesAsync()
        {
            loadUriFromProfil();

            rootFolder = FileSystem.Current.LocalStorage;

            folder = await rootFolder.CreateFolderAsync("SollaZa_Files", CreationCollisionOption.OpenIfExists);

            // Cleared so files found on an earlier visit are not reused for the current user.
            license_recto = null;
            license_verso = null;

            bool filesExist = await filesExistAsync();

            if (filesExist)
            {
                // For stored files, decoding starts here. After a download, the faces are already
                // decoded and the isImageInitialized check makes this call do nothing.
                initBitmapAsync();
            }
        }

        /// <summary>
        /// Decodes both stored PNGs only when both files are known and nothing is decoded yet.
        /// </summary>
        async Task initBitmapAsync()
        {
            if (!isImageInitialized && license_recto != null && license_verso != null)
            {
                using (Stream stream = await license_recto.OpenAsync(PCLStorage.FileAccess.Read))
                using (SKManagedStream skStream = new SKManagedStream(stream))
                {
                    bitmapRecto = SKBitmap.Decode(skStream);
                }

                using (Stream stream = await license_verso.OpenAsync(PCLStorage.FileAccess.Read))
                using (SKManagedStream skStream = new SKManagedStream(stream))
                {
                    bitmapVerso = SKBitmap.Decode(skStream);
                }

                // SKBitmap.Decode returns null on unreadable data. The card is shown only when
                // both faces decoded.
                if (bitmapRecto != null && bitmapVerso != null)
                {
                    isRecto = true;
                    bitmapDisplay = bitmapRecto;
                    isImageInitialized = true;
                    // Requests a paint, where the first frame resizes the bitmaps to the canvas.
                    canvasView.InvalidateSurface();
                }
            }
        }

        /// <summary>
        /// Each tap toggles the face and starts a 600 ms full turn around the vertical axis.
        /// </summary>
        void OnTouch(object sender, SKTouchEventArgs e)
        {
            e.Handled = true;

            // A flip still running, or a canvas not yet built, makes the tap do nothing.
            if (canvasView == null || waitingToDraw)
            {
                return;
            }

            waitingToDraw = true;

            this.isRecto = !this.isRecto;

            try
            {
                Animation animation = new Animation(
                v =>
                {
                    // The animation value runs from 0 to 1, so the angle runs from 0 to 360
                    // degrees.
                    rotationValue = rotationMax * (float)v;

                    // The new face replaces the old one only after 240 of 360 degrees, about 400
                    // ms into the 600 ms flip.
                    if (rotationValue > 240)
                    {
                        bitmapDisplay = this.isRecto ? bitmapRecto : bitmapVerso;
                    }

                    canvasView.InvalidateSurface();
                },
                0,
                1.0);

                // Named "yRotationAnimation" so OnDisappearing can abort it. It updates every 1 ms
                // for 600 ms, and the repeat callback returns false, so it runs once.
                animation.Commit(this, "yRotationAnimation", 1, 600, null, null, () => { return false; });
            }
            catch { }
        }

        void OnCanvasViewPaintSurface(object sender, SKPaintSurfaceEventArgs args)
        {
            SKImageInfo info = args.Info;
            SKSurface surface = args.Surface;
            SKCanvas canvas = surface.Canvas;

            // Runs only on the first paint after decoding. It hides the loading overlay shown
            // while downloading.
            if (!isImageSizeCorrect && isImageInitialized)
            {
                bitmapRecto = ResizeBitmap(bitmapRecto, info.Width);
                bitmapVerso = ResizeBitmap(bitmapVerso, info.Width);
                bitmapDisplay = this.isRecto ? bitmapRecto : bitmapVerso;
                isImageSizeCorrect = true;
                loadingArea.IsVisible = false;
            }

            canvas.Clear();

            // The canvas centre is the pivot. Dividing the integer width truncates: a width of
            // 1081 gives 540.
            float xPivotOrigin = info.Width / 2;
            float yPivotOrigin = info.Height / 2;
            // center used as a pivot for all transformations
            SKMatrix pivotPostion = SKMatrix.MakeTranslation(-xPivotOrigin, -yPivotOrigin);

            if (isImageInitialized)
            {
                // The order is a Y-axis flip by rotationValue, then a fixed 270-degree turn about
                // Z. The pivot translation is applied before and after, so both turn around the
                // centre. mat.Matrix reduces the 3D matrix to a 2D one for the canvas.
                SKMatrix44 mat = SKMatrix44.CreateIdentity();
                mat.PostConcat(SKMatrix44.CreateRotationDegrees(0, 1, 0, rotationValue)); //rotate in the y-axis to flip the initial rect
                mat.PostConcat(SKMatrix44.CreateRotationDegrees(0, 0, 1, 270)); //in order to put the text vertically
                SKMatrix.PostConcat(ref pivotPostion, mat.Matrix);
                SKMatrix.PostConcat(ref pivotPostion, SKMatrix.MakeTranslation(xPivotOrigin, yPivotOrigin));

                if (bitmapDisplay != null && isImageInitialized)
                {
                    canvas.SetMatrix(pivotPostion);
                    // calculate coordinates to draw bitmap centered
                    float x = xPivotOrigin - bitmapDisplay.Width / 2;
                    float y = yPivotOrigin - bitmapDisplay.Height / 2;
                    canvas.DrawBitmap(bitmapDisplay, x, y);

                    // Only a frame drawn at exactly the end angle releases the tap guard. The
                    // animation's last value of 1 gives 360.
                    if (rotationValue == rotationMax)
                    {
                        waitingToDraw = false;
                    }
                }
            }
        }

        /// <summary>
        /// Scales so the height matches the canvas width, keeps the aspect ratio, then shrinks to
        /// 90% on phones or 70% on tablets. Example: 1600×1000 on a 1080 canvas gives ratio 0.926,
        /// width 1728, result 1555×972. Height tracks width because the card is drawn turned by 270
        /// degrees.
        /// </summary>
        private SKBitmap ResizeBitmap(SKBitmap initialBitmap, int phoneWidth)
        {
            double ratio = (double)initialBitmap.Height / phoneWidth;

            double width = initialBitmap.Width / ratio;

            var scale = Device.Idiom == TargetIdiom.Tablet ? 0.7 : 0.9;

            SKBitmap resizedBitmap = new SKBitmap((int)(width * scale), (int)(phoneWidth * scale));

            // The box filter writes into the preallocated target, whose proportions match the
            // source, so the card is not distorted.
            initialBitmap.Resize(resizedBitmap, SKBitmapResizeMethod.Box); //in order to avoid skeweness

            return resizedBitmap;
        }

        /// <summary>
        /// GetFileAsync throws when a file is missing; the empty catches leave that field null,
        /// which callers treat as absent.
        /// </summary>
        async Task getFilesFromPCLStorage()
        {
            App application = (Xamarin.Forms.Application.Current as App);

            try
            {
                license_recto = await folder.GetFileAsync(application.currentUserLicence + "_" + filename_license_recto);
            }
            catch { }

            try
            {
                license_verso = await folder.GetFileAsync(application.currentUserLicence + "_" + filename_license_verso);
            }
            catch { }
        }

        async Task<bool> filesExistAsync()
        {
            bool filesExist = false;

            await getFilesFromPCLStorage();

            // Both files present and no forced download means the stored copies are used and
            // nothing is fetched.
            if (license_recto != null && license_verso != null && !forceDownload)
            {
                filesExist = true;
            }
            else
            {
                if (CrossConnectivity.Current.IsConnected)
                {
                    filesExist = await downloadFilesAsync();
                }
                else
                {
                    // Offline with a missing face shows the no-internet notice and returns false,
                    // so nothing is decoded.
                    noInternetArea.IsVisible = true;
                }
            }

            return filesExist;
        }

        /// <summary>
        /// Builds both URLs from the licence. The Uri constructor throws if either URL string is
        /// null or malformed.
        /// </summary>
        void loadUriFromProfil()
        {
            App application = (Xamarin.Forms.Application.Current as App);

            if (application.myProfil != null && application.myProfil.myLicence != null)
            {
                uriFace1 = new Uri(application.myProfil.myLicence.image_front_url);
                uriFace2 = new Uri(application.myProfil.myLicence.image_back_url);
            }
        }

        async Task<bool> downloadFilesAsync()
        {
            bool imagesDrawnOnFiles = false;

            // The overlay stays until the paint handler resizes the faces, or until a failure
            // below hides it.
            loadingArea.IsVisible = true;

            // The URLs are read again only when both are still unset.
            if (uriFace1 == null && uriFace2 == null)
            {
                loadUriFromProfil();
            }

            Stream frontStream = uriFace1 == null ? null : await HttpClientHelper.GetStreamAsync(uriFace1);
            Stream backStream = uriFace2 == null ? null : await HttpClientHelper.GetStreamAsync(uriFace2);

            if (frontStream != null)
            {
                await drawAndSaveImageAsync(frontStream, true);
            }

            if (backStream != null)
            {
                await drawAndSaveImageAsync(backStream, false);
            }
            frontStream?.Dispose();
            backStream?.Dispose();

            // If either image could not be fetched, the user is warned and false is returned. A
            // front face already saved in this call stays in storage.
            if (frontStream == null || backStream == null)
            {
                loadingArea.IsVisible = false;
                await DisplayAlert(AppResources.warning, AppResources.unexpectedErrorLicenseDownload, AppResources.ok);
                return false;
            }

            // Reads the folder again to pick up the files just written by drawAndSaveImageAsync.
            await getFilesFromPCLStorage();

            // initBitmapAsync requires both files; a face that could not be drawn or saved is
            // reported.
            if (license_recto != null && license_verso != null)
            {
                await initBitmapAsync();
            }
            else
            {
                await DisplayAlert(AppResources.warning, AppResources.unexpectedErrorLicenseGenerator, AppResources.ok);
            }

            // True means both images were fetched, even when a face failed to save;
            // initBitmapAsync checks the files itself.
            imagesDrawnOnFiles = true;

            return imagesDrawnOnFiles;
        }

        /// <summary>
        /// Decodes, annotates and saves one face on a worker thread through Task.Run. Any exception
        /// is swallowed, so a failed face leaves no new file, and getFilesFromPCLStorage detects
        /// that later.
        /// </summary>
        async Task drawAndSaveImageAsync(Stream imageStream, bool isRectoFace)
        {
            string filename = isRectoFace ? filename_license_recto : filename_license_verso;

            try
            {
                await Task.Run(async () =>
                {
                    App application = (Xamarin.Forms.Application.Current as App);

                    if (application.myProfil != null && application.myProfil.myLicence != null)
                    {
                        SKBitmap bitmap = SKBitmap.Decode(imageStream);
                        // The downloaded image is copied onto a new bitmap so text can be drawn on
                        // it.
                        SKBitmap bitmap_final = new SKBitmap(bitmap.Width, bitmap.Height);
                        SKCanvas canvas = new SKCanvas(bitmap_final);
                        canvas.DrawBitmap(bitmap, 0, 0);

                        handleTextImageWriting(canvas, application, isRectoFace);

                        SKImage img = null;

                        // Only the back face gets a barcode of currentUserLicence. CombineBitmaps
                        // disposes both inputs, including bitmap_final.
                        if (!isRectoFace)
                        {
                            SKBitmap barcode = SKBitmap.Decode(barcodeInterface.GetBarcodeStream(application.currentUserLicence, barCodeWidth, barCodeHeight, barCodeMargin));
                            List<SKBitmap> items = new List<SKBitmap>();
                            items.Add(bitmap_final);
                            items.Add(barcode);
                            img = CombineBitmaps(items);
                        }

                        // ReplaceExisting overwrites an earlier copy for the same user and face.
                        IFile file = await folder.CreateFileAsync(application.currentUserLicence + "_" + filename, CreationCollisionOption.ReplaceExisting);

                        using (Stream stream = await file.OpenAsync(PCLStorage.FileAccess.ReadAndWrite))
                        {
                            SKData data = isRectoFace ? SKImage.FromBitmap(bitmap_final).Encode(SKEncodedImageFormat.Png, 100) : img.Encode(SKEncodedImageFormat.Png, 100);
                            data.SaveTo(stream);
                            data.Dispose();
                        }

                        canvas.Dispose();
                        bitmap.Dispose();
                        bitmap_final.Dispose();
                        img?.Dispose();
                        bitmap_final = null;
                        img = null;
                    }
                    else
                    {
                        await DisplayAlert(AppResources.warning, AppResources.unexpectedErrorLicenseGenerator, AppResources.ok);
                    }
                });
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Draws profile text onto one face at fixed pixel positions in the image's own
        /// coordinates. The front gets two lines, the back twelve lines plus a coloured dot.
        /// </summary>
        void handleTextImageWriting(SKCanvas canvas, App app, bool isRectoFace)
        {
            // The default typeface is kept when the platform font cannot be loaded.
            SKTypeface typeface = SKTypeface.FromFamilyName(null, SKTypefaceStyle.Normal);

            try
            {
                typeface = DependencyService.Get<IBarcodeInterface>().GetSkiaTypefaceFromAssetFont();
            }
            catch (Exception)
            {

            }

            Int32 offsetX = 0;
            Int32 offsetY = 0;
            Int32 stepY = 68;
            Int32 decalY = 15;

            List<string> texts = new List<string>();

            SKPaint strokePaint = new SKPaint
            {
                Typeface = typeface,
                TextSize = 52,
                IsAntialias = true,
                Color = new SKColor(30, 109, 165)
            };

            SKPaint strokePaint2 = new SKPaint
            {
                Typeface = typeface,
                TextSize = 40,
                IsAntialias = true,
                Color = new SKColor(30, 109, 165)
            };

            SKPaint textPaint = new SKPaint
            {
                Typeface = typeface,
                TextSize = 55,
                IsAntialias = true,
                Color = SKColors.White
            };

            SKPaint circlePaint = new SKPaint
            {
                Typeface = typeface,
                TextSize = 55,
                IsAntialias = true,
                Color = SKColors.LightGray
            };

            SKColor colorTee;
            // tee_forward_color is parsed as a colour string; a value that does not parse gives
            // black.
            bool isValidColor = SKColor.TryParse((app.myProfil.myLicence.tee_forward_color), out colorTee);

            SKPaint circlePaint2 = new SKPaint
            {
                Typeface = typeface,
                TextSize = 55,
                IsAntialias = true,
                Color = isValidColor ? colorTee : SKColors.Black
            };

            if (isRectoFace)
            {
                Int32 stepXFace = 70;
                Int32 stepYFace = 100;
                Int32 stepYFace2 = stepY;
                string textColorLine1 = "#1e6da5";
                Int32 fontSizeLine1 = 52;
                string textColorLine2 = "#1e6da5";
                Int32 fontSizeLine2 = 40;

                // Layout comes from the first text_display entry for the licence year. Without
                // one, the defaults above apply: x 70, y 100, 52 and 40 px, colour #1e6da5.
                TextDisplay textDisplay = app.myProfil.myLicence.text_display.FirstOrDefault<TextDisplay>(c => c.license_year == app.myProfil.myLicence.license_year);

                if (textDisplay != null)
                {
                    stepXFace = textDisplay.rectoStepX;
                    stepYFace = textDisplay.rectoStepY;
                    textColorLine1 = textDisplay.rectoTextColorLine1;
                    fontSizeLine1 = textDisplay.rectoFontSizeLine1;
                    textColorLine2 = textDisplay.rectoTextColorLine2;
                    fontSizeLine2 = textDisplay.rectoFontSizeLine2;
                }

                SKPaint strokePaintFace1 = new SKPaint
                {
                    Typeface = typeface,
                    TextSize = fontSizeLine1,
                    IsAntialias = true,
                    Color = SKColor.Parse(textColorLine1)
                };

                SKPaint strokePaintFace2 = new SKPaint
                {
                    Typeface = typeface,
                    TextSize = fontSizeLine2,
                    IsAntialias = true,
                    Color = SKColor.Parse(textColorLine2)
                };


                // Front-face text is drawn only for users who are not SollaZa access users; for
                // those users the downloaded image is saved unchanged.
                if (!app.myProfil.isSollaZaAccessUser)
                {
                    // The offsets are used only by the 2023 branch below, which therefore draws
                    // white 55 px text from (165, 105).
                    if (app.myProfil.myLicence.license_year == 2024)
                    {
                        offsetX = 70;
                        offsetY = 100;
                    }
                    else
                    {
                        offsetX = 165;
                        offsetY = 105;

                    }

                    if (isRectoFace && app.myProfil.myLicence.license_year == 2023)
                    {
                        canvas.DrawText(cleanDrawedLine(app.myProfil.myLicence.f1), offsetX, offsetY, textPaint);
                        canvas.DrawText(cleanDrawedLine(app.myProfil.myLicence.f2), offsetX, offsetY + stepY, textPaint);
                    }
                    else
                    {
                        canvas.DrawText(cleanDrawedLine(app.myProfil.myLicence.f1), stepXFace, stepYFace, strokePaintFace1);
                        canvas.DrawText(cleanDrawedLine(app.myProfil.myLicence.f2), stepXFace, stepYFace + stepYFace2, strokePaintFace2);
                    }
                }


            }
            else
            {
                // The back has twelve lines starting at x 490 and y 80, each 68 px apart, with 15
                // px extra after the third and sixth lines.
                offsetX = 490;
                offsetY = 80;

                texts.Add(app.myProfil.myLicence.b1);
                texts.Add(app.myProfil.myLicence.b2);
                texts.Add(app.myProfil.myLicence.b3);
                texts.Add(app.myProfil.myLicence.b4);
                // The fifth line is shown as the licence number with a fixed French prefix.
                texts.Add("Licence n° " + app.myProfil.myLicence.b5);
                texts.Add(app.myProfil.myLicence.b6);
                texts.Add(app.myProfil.myLicence.b7);
                texts.Add(app.myProfil.myLicence.b8);
                texts.Add(app.myProfil.myLicence.b9);
                texts.Add(app.myProfil.myLicence.b10);
                texts.Add(app.myProfil.myLicence.b11);
                texts.Add(app.myProfil.myLicence.b12);

                // Example: the lines sit at y 80, 148 and 216, then 299 after the extra gap. The
                // twelfth line is at 80 + 11×68 + 30 = 858.
                for (Int32 i = 0; i < texts.Count; i++)
                {
                    if (i == 7)
                    {
                        canvas.DrawText(cleanDrawedLine(texts[i]), offsetX, offsetY, strokePaint2);
                    }
                    else
                    {
                        canvas.DrawText(cleanDrawedLine(texts[i]), offsetX, offsetY, strokePaint2);
                    }

                    if (i == 11)
                    {
                        // The circle position is estimated at about 29 pixels per character of the
                        // last line. It uses the raw, untrimmed text; a null b12 counts as empty.
                        canvas.DrawCircle(new SKPoint(offsetX + ((texts[i] ?? string.Empty).Length * 29) + 39, offsetY - 16), 34, circlePaint);
                        // The grey circle of radius 34 sits under the coloured circle of radius
                        // 30, leaving a grey ring about 4 px wide. Example: a 10-character b12
                        // puts the centre near x 819, y 842.
                        canvas.DrawCircle(new SKPoint(offsetX + ((texts[i] ?? string.Empty).Length * 29) + 40, offsetY - 15), 30, circlePaint2);
                    }

                    if (i == 2 || i == 5)
                    {
                        offsetY += decalY;
                    }

                    offsetY += stepY;
                }
            }
        }


        /// <summary>
        /// Null or empty text becomes a single space so DrawText always gets a string. Trimmed text
        /// longer than 100 characters is cut at the first " - " if there is one, else at 100
        /// characters. Example: a 120-character "Club A - ..." becomes "Club A".
        /// </summary>
        private string cleanDrawedLine(string line)
        {
            int maxlength = 100;
            string toReturn = string.Empty;

            try
            {
                toReturn = string.IsNullOrEmpty(line) ? " " : line.Trim();

                if (toReturn.Length > maxlength)
                {
                    if (toReturn.Contains(" - "))
                    {
                        toReturn = toReturn.Substring(0, toReturn.IndexOf(" - "));
                    }
                    else
                    {
                        toReturn = toReturn.Substring(0, maxlength);
                    }
                }
            }
            catch
            {
                // If trimming or cutting throws, the raw line is returned unchanged.
                toReturn = line;
            }

            return toReturn;
        }


        /// <summary>
        /// Returns an image the size of the first bitmap, with the second drawn rotated 90 degrees
        /// about the first one's centre. It disposes every input bitmap, even on failure, so
        /// callers must not use them afterwards.
        /// </summary>
        public static SKImage CombineBitmaps(List<SKBitmap> images)
        {
            SKImage img = null;

            try
            {
                var width = images[0].Width;
                var height = images[0].Height;

                using (var surface = SKSurface.Create(new SKImageInfo(width, height)))
                {
                    var canvas = surface.Canvas;
                    // The surface is cleared to transparent before drawing, so areas not covered
                    // by the first bitmap stay see-through in the PNG.
                    canvas.Clear(SKColors.Transparent);
                    canvas.DrawBitmap(images[0], 0, 0);

                    canvas.RotateDegrees(90, images[0].Width / 2, images[0].Height / 2);

                    // The position (510, -252) is in the rotated coordinates, so it places the
                    // barcode on the turned face and not along the image's top edge.
                    canvas.DrawBitmap(images[1], 510, -252);
                    img = surface.Snapshot();
                }

                return img;
            }
            finally
            {
                foreach (var img2 in images)
                {
                    img2.Dispose();
                }
            }
        }
    }
}
