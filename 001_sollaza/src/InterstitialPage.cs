using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace sollaza
{
    public class InterstitialPage : ContentPage
    {
        public InterstitialPage()
        {
            BackgroundColor = Color.Black;

            if (Device.RuntimePlatform == Device.Android) {
                try
                {
                    MessagingCenter.Unsubscribe<string>(this, "AdsDone");
                    MessagingCenter.Subscribe<String>(this, "AdsDone", async (errorMessage) =>
                    {
                        // The await returns control to the sender before the pop runs, so the
                        // modal is not removed inside the message dispatch.
                        await Task.Delay(1);
                        PopCurrentModal();
                    });
                }
                catch (Exception ex)
                {
                }
            }
        }

        protected override void OnDisappearing()
        {
            try
            {
                base.OnDisappearing();
                PopCurrentModal();
            }
            catch (Exception ex)
            {
            }
        }
        private void PopCurrentModal()
        {
            // "AdsDone" comes up to three times (timer, failed load, closed ad): after the first
            // pop a late one must not close a modal page opened since.
            MessagingCenter.Unsubscribe<string>(this, "AdsDone");
            // Both the ad notice and hiding call this, so popping only while this page is the top
            // modal keeps a second call, or a modal pushed over it, from being closed.
            if (Navigation.ModalStack.Count > 0 && Navigation.ModalStack[Navigation.ModalStack.Count - 1] == this)
            {
                Navigation.PopModalAsync(true);
            }
        }
    }
}
