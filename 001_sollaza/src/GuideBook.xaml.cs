/*
 * Backs a XAML page; its click handler pushes a new Connection page, built with null, onto the
 * navigation stack.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace sollaza
{
   public partial class GuideBook : ContentPage
   {
      public GuideBook()
      {
         InitializeComponent();
      }

      async void Handle_Clicked(object sender, EventArgs e)
      {
         await Navigation.PushAsync(new Connection(null));
      }

   }
}
