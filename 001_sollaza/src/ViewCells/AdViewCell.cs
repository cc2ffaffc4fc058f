using Xamarin.Forms;

namespace sollaza.ViewCells
{
    /// <summary>
    /// The advert row of the lists: one banner, drawn by the platform's ad renderer.
    /// </summary>
    public class AdViewCell : ViewCell
    {
        public AdViewCell()
        {
            View = new AdControlView { HeightRequest = 50 };
        }
    }
}
