using System;
using System.CodeDom.Compiler;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace sollaza
{
	[XamlFilePath("ScoreEntry.xaml")]
	public class ScoreEntry : ContentPage
	{
		Label mLabel;

		[GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		Image minusBtn;

		[GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		Label score;

		[GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		Image plusBtn;

		void Handle_Clicked(object sender, EventArgs e)
		{
			mLabel.Text = score.Text;
		}

		public ScoreEntry(Label label)
		{
			mLabel = label;
			InitializeComponent();
			if(mLabel != null) {
				score.Text = mLabel.Text;
			}
			var plusGesture = new TapGestureRecognizer();
			plusGesture.Tapped += (s, e) => {
				int s_num = Convert.ToInt32(score.Text);
				s_num++;
				score.Text = s_num.ToString();
				if (mLabel != null) mLabel.Text = s_num.ToString();
			};
			plusBtn.GestureRecognizers.Add(plusGesture);
			var minusGesture = new TapGestureRecognizer();
			minusGesture.Tapped += (s, e) => {
				int s_num = Convert.ToInt32(score.Text);
				if (s_num > 0)
				{
					s_num--;
					score.Text = s_num.ToString();
					if (mLabel != null) mLabel.Text = s_num.ToString();			
				}
			};
			minusBtn.GestureRecognizers.Add(minusGesture);
		}

		[GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		void InitializeComponent()
		{
			this.LoadFromXaml(typeof(ScoreEntry));
			minusBtn = this.FindByName<Image>("minusBtn");
			score = this.FindByName<Label>("score");
			plusBtn = this.FindByName<Image>("plusBtn");
		}
	}
}
