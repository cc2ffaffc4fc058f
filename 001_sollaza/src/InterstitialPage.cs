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

            if (Device.RuntimePlatform == "Android") {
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
            // Both the ad notice and hiding call this, so popping only when a modal exists keeps a
            // second call from acting on an empty stack.
            if (Navigation.ModalStack.Count > 0)
            {
                Navigation.PopModalAsync(true);
            }
        }
    }
}
