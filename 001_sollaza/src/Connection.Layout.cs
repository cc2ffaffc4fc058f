/*
 * Builds the page in code: a login form and a connected-user panel fill the top 60%, a saved-users
 * list fills the bottom 40%, and a dimmed loading overlay added last covers the whole page.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.Connectivity;

using sollaza.Models;
using XFShapeView;
using XFShapeView.Core.CornerModels;
using Microsoft.AppCenter.Analytics;

namespace sollaza
{
    public partial class Connection : ContentPage
    {
        private static string Translate(string key)
        {
            // Runs the translation markup extension outside XAML with no service provider and
            // casts its result to a string.
            return (string)new TranslateExtension { Text = key }.ProvideValue(null);
        }

        private void InitializeComponent()
        {
            NavigationPage.SetBackButtonTitle(this, "");
            RelativeLayout mainView = new RelativeLayout();

            StackLayout topView = new StackLayout()
            {
                BackgroundColor = Color.White
            };

            connectingGridView = new Grid();
            connectingGridView.VerticalOptions = LayoutOptions.FillAndExpand;
            connectingGridView.Padding = 20;
            connectingGridView.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            connectingGridView.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            //all connection form
            Grid connectForm = new Grid()
            {
                Margin = new Thickness(0, 3, 0, 0),
                Padding = new Thickness(0, 0, 0, 9),
                RowSpacing = new OnPlatform<double> { iOS = 10, Android = 1 }
            };
            Grid.SetRow(connectForm, 0);

            connectForm.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            connectForm.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            connectForm.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            connectForm.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            connectForm.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            connectForm.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            //licence
            Label licenceLabel = new Label()
            {
                Text = Translate("licence"),
                FontSize = 15,
                TextColor = Color.FromRgba(0, 54, 102, 255),
                Style = (Style)Application.Current.Resources["oswaldSemiBoldLabelStyle"],
                VerticalTextAlignment = TextAlignment.Center
            };
            Grid.SetRow(licenceLabel, 0);
            Grid.SetColumn(licenceLabel, 0);

            connectForm.Children.Add(
                licenceLabel
            );

            //licence entry
            LoginEntry = new Entry()
            {
                Keyboard = Keyboard.Numeric,
                BackgroundColor = new OnPlatform<Color>
                {
                    iOS = (Color)Application.Current.Resources["GreyBackgroundEntry"],
                    Android = (Color)Application.Current.Resources["White"]
                },
                Text = ""
            };
            Grid.SetRow(LoginEntry, 0);
            Grid.SetColumn(LoginEntry, 1);
            Grid.SetColumnSpan(LoginEntry, 2);

            connectForm.Children.Add(
                LoginEntry
            );

            //password
            Label pwdLabel = new Label()
            {
                Text = Translate("password"),
                FontSize = 15,
                TextColor = Color.FromRgba(0, 54, 102, 255),
                Style = (Style)Application.Current.Resources["oswaldSemiBoldLabelStyle"],
                VerticalTextAlignment = TextAlignment.Center
            };
            Grid.SetRow(pwdLabel, 1);
            Grid.SetColumn(pwdLabel, 0);

            connectForm.Children.Add(
                pwdLabel
            );

            PwdEntry = new Entry()
            {
                BackgroundColor = new OnPlatform<Color>
                {
                    iOS = (Color)Application.Current.Resources["GreyBackgroundEntry"],
                    Android = (Color)Application.Current.Resources["White"]
                },
                Text = "",
                IsPassword = true
            };
            Grid.SetRow(PwdEntry, 1);
            Grid.SetColumn(PwdEntry, 1);
            Grid.SetColumnSpan(PwdEntry, 2);

            connectForm.Children.Add(
                PwdEntry
            );

            //autoconn
            Label autoconnectionLabel = new Label()
            {
                Text = Translate("autoConnection"),
                FontSize = 15,
                TextColor = Color.FromRgba(0, 54, 102, 255),
                Style = (Style)Application.Current.Resources["oswaldSemiBoldLabelStyle"],
                VerticalTextAlignment = TextAlignment.Center
            };
            Grid.SetRow(autoconnectionLabel, 2);
            Grid.SetColumn(autoconnectionLabel, 0);

            connectForm.Children.Add(
                autoconnectionLabel
            );

            switchMemorize = new Switch()
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                IsToggled = true,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            Grid.SetRow(switchMemorize, 2);
            Grid.SetColumn(switchMemorize, 2);

            connectForm.Children.Add(
                switchMemorize
            );

            connectingGridView.Children.Add(connectForm);

            //all buttons
            Grid connectingButtons = new Grid()
            {
                Margin = new Thickness(0, 7, 0, 0),
                Padding = new Thickness(0, 17, 0, 12),
                RowSpacing = new OnPlatform<double> { iOS = 4, Android = 4 }
            };
            Grid.SetRow(connectingButtons, 1);

            connectingButtons.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            connectingButtons.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            //connection button
            Button connectingBtn = new Button()
            {
                BackgroundColor = (Color)Application.Current.Resources["GreenConnexionButton"],
                Text = Translate("connectionBtn"),
                Style = (Style)Application.Current.Resources["oswaldSemiBoldButtonStyle"],
                BorderRadius = 7,
                TextColor = Color.White,
                FontSize = 15,
                FontAttributes = FontAttributes.Bold,
                VerticalOptions = LayoutOptions.End,
                HorizontalOptions = LayoutOptions.Fill
            };
            Grid.SetRow(connectingBtn, 0);
            connectingBtn.Clicked += ConnectionButton_Clicked;

            connectingButtons.Children.Add(connectingBtn);

            //help btn
            Button connectingHelpBtn = new Button()
            {
                BackgroundColor = (Color)Application.Current.Resources["PrincipalBlue"],
                Text = Translate("helpConnectionBtn"),
                Style = (Style)Application.Current.Resources["oswaldSemiBoldButtonStyle"],
                BorderRadius = 7,
                TextColor = Color.White,
                FontSize = 15,
                FontAttributes = FontAttributes.Bold,
                VerticalOptions = LayoutOptions.End,
                HorizontalOptions = LayoutOptions.Fill
            };
            Grid.SetRow(connectingHelpBtn, 1);
            connectingHelpBtn.Clicked += OnForgotHelpClicked;

            connectingButtons.Children.Add(connectingHelpBtn);

            connectingGridView.Children.Add(connectingButtons);

            topView.Children.Add(connectingGridView);

            //all connected
            connectedGridView = new Grid()
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(20, 5, 20, 18),
                RowDefinitions = {
                    new RowDefinition {
                        Height = new OnPlatform<GridLength> {
                            iOS = new GridLength(3.2, GridUnitType.Star),
                            Android = new GridLength(2, GridUnitType.Star)
                        }
                    },
                    new RowDefinition {
                        Height = new OnPlatform<GridLength> {
                            iOS = new GridLength(0.5, GridUnitType.Star),
                            Android = new GridLength(0.3, GridUnitType.Star)
                        }
                    },
                    new RowDefinition {
                        Height = new OnPlatform<GridLength> {
                            iOS = new GridLength(0.5, GridUnitType.Star),
                            Android = new GridLength(0.3, GridUnitType.Star)
                        }
                    },
                    new RowDefinition {
                        Height = new OnPlatform<GridLength> {
                            iOS = new GridLength(2.8, GridUnitType.Star),
                            Android = new GridLength(1.7, GridUnitType.Star)
                        }
                    }
                }
            };
            connectedGridView.SetBinding(VisualElement.IsVisibleProperty, "showConnectedGrid");

            StackLayout logoStackView = new StackLayout()
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRow(logoStackView, 0);

            logo = new Image()
            {
                WidthRequest = 90,
                HeightRequest = 90,
                Aspect = Aspect.AspectFill
            };

            Frame logoMaskView = new Frame()
            {
                HeightRequest = 90,
                WidthRequest = 90,
                Padding = 0,
                CornerRadius = 45,
                IsClippedToBounds = true,
                Content = logo
            };

            logoStackView.Children.Add(logoMaskView);

            connectedGridView.Children.Add(logoStackView);

            connectedUsernameLabel = new Label();
            connectedUsernameLabel.SetValue(Grid.RowProperty, 1);
            connectedUsernameLabel.FontSize = 17;
            connectedUsernameLabel.TextColor = (Color)Application.Current.Resources["PrincipalBlue"];
            connectedUsernameLabel.HorizontalTextAlignment = TextAlignment.Center;
            connectedUsernameLabel.HorizontalOptions = LayoutOptions.CenterAndExpand;
            connectedUsernameLabel.Margin = new Thickness(0, -5, 0, 0);
            connectedUsernameLabel.Style = (Style)Application.Current.Resources["oswaldSemiBoldLabelStyle"];

            connectedGridView.Children.Add(connectedUsernameLabel);

            connectedLicenceNumberLabel = new Label();
            connectedLicenceNumberLabel.SetValue(Grid.RowProperty, 2);
            connectedLicenceNumberLabel.FontSize = 16;
            connectedLicenceNumberLabel.TextColor = Color.Gray;
            connectedLicenceNumberLabel.HorizontalTextAlignment = TextAlignment.Center;
            connectedLicenceNumberLabel.HorizontalOptions = LayoutOptions.CenterAndExpand;
            connectedLicenceNumberLabel.Margin = new Thickness(0, -10, 0, 0);
            connectedLicenceNumberLabel.Style = (Style)Application.Current.Resources["oswaldLightLabelStyle"];

            connectedGridView.Children.Add(connectedLicenceNumberLabel);

            //connected button
            Grid disconnectButtonView = new Grid()
            {
                Margin = new Thickness(0, 7, 0, 0),
                Padding = new Thickness(0, 0, 0, 8),
                RowSpacing = new OnPlatform<double> { iOS = 4, Android = 4 }
            };
            Grid.SetRow(disconnectButtonView, 3);

            disconnectButtonView.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            disconnectButtonView.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            Button logoutBtn = new Button()
            {
                BackgroundColor = (Color)Application.Current.Resources["DarkRedButtonColor"],
                Text = Translate("logout"),
                Style = (Style)Application.Current.Resources["oswaldSemiBoldButtonStyle"],
                BorderRadius = 7,
                TextColor = Color.White,
                FontSize = 15,
                FontAttributes = FontAttributes.Bold,
                VerticalOptions = LayoutOptions.End,
                HorizontalOptions = LayoutOptions.Fill
            };
            Grid.SetRow(logoutBtn, 0);
            logoutBtn.Clicked += LogoutButton_Clicked;

            disconnectButtonView.Children.Add(logoutBtn);

            Button connectionVisibleBtn = new Button()
            {
                BackgroundColor = (Color)Application.Current.Resources["PrincipalBlue"],
                Text = Translate("newAccountConnectionBtn"),
                Style = (Style)Application.Current.Resources["oswaldSemiBoldButtonStyle"],
                BorderRadius = 7,
                TextColor = Color.White,
                FontSize = 15,
                FontAttributes = FontAttributes.Bold,
                VerticalOptions = LayoutOptions.End,
                HorizontalOptions = LayoutOptions.Fill
            };
            Grid.SetRow(connectionVisibleBtn, 1);
            connectionVisibleBtn.Clicked += Handle_ConnectionVisibility;

            disconnectButtonView.Children.Add(connectionVisibleBtn);

            connectedGridView.Children.Add(disconnectButtonView);

            topView.Children.Add(connectedGridView);

            // Add top part to the page layout
            mainView.Children.Add(topView,
                xConstraint: Constraint.Constant(0),
                yConstraint: Constraint.Constant(0),
                widthConstraint: Constraint.RelativeToParent(parent => parent.Width),
                heightConstraint: Constraint.RelativeToParent(parent => parent.Height * 0.6)
            );

            StackLayout historyView = new StackLayout()
            {
                BackgroundColor = Color.White,
                Spacing = 0,
                Padding = new OnPlatform<Thickness>
                {
                    iOS = new Thickness(0),
                    Android = new Thickness(0, -15, 0, 0)
                }
            };

            StackLayout historyHeaderView = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                HeightRequest = 70,
                Spacing = 0
            };

            Label historyTitle = new Label()
            {
                TextColor = Color.White,
                FontSize = 21,
                Margin = new Thickness(20, 0, 0, 0),
                HorizontalOptions = LayoutOptions.StartAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                Text = Translate("savedUsers"),
                Style = (Style)Application.Current.Resources["oswaldSemiBoldLabelStyle"]
            };

            var historyTitleView = new StackLayout()
            {
                BackgroundColor = (Color)Application.Current.Resources["PrincipalBlue"],
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            historyTitleView.Children.Add(historyTitle);

            historyHeaderView.Children.Add(historyTitleView);

            StackLayout countView = new StackLayout()
            {
                BackgroundColor = (Color)Application.Current.Resources["SecondaryBlue"],
                HorizontalOptions = LayoutOptions.End,
                Padding = new Thickness(22, 0, 22, 0)
            };

            countLabel = new Label()
            {
                Text = "0",
                TextColor = Color.White,
                FontSize = 36,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                Style = (Style)Application.Current.Resources["oswaldSemiBoldLabelStyle"]
            };

            countView.Children.Add(countLabel);

            historyHeaderView.Children.Add(countView);

            historyView.Children.Add(historyHeaderView);

            usersList = new ListView()
            {
                BackgroundColor = (Color)Application.Current.Resources["WhiteEvenRow"],
                RowHeight = 50, // force ios to get right cell height calculation
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HasUnevenRows = true,
                SeparatorVisibility = SeparatorVisibility.Default,
                SeparatorColor = (Color)Application.Current.Resources["GrayDarkListSeparator"]
            };
            usersList.ItemTapped += OnUserTapped;

            usersList.ItemTemplate = new DataTemplate(CreateUserCell);

            historyView.Children.Add(usersList);

            mainView.Children.Add(historyView,
                xConstraint: Constraint.Constant(0),
                yConstraint: Constraint.RelativeToParent(parent => parent.Height * 0.6),
                widthConstraint: Constraint.RelativeToParent(parent => parent.Width),
                heightConstraint: Constraint.RelativeToParent(parent => parent.Height * 0.4)
            );

            loadingIndexLayout = new StackLayout()
            {
                BackgroundColor = Color.Black,
                Opacity = 0.5,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            loadingIndex = new ActivityIndicator
            {
                Color = new Color(1, 0.250980406999588, 0.5058823823928833, 1),
                IsRunning = false,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HeightRequest = 40,
                WidthRequest = 40,
            };

            loadingIndexLayout.Children.Add(loadingIndex);

            mainView.Children.Add(loadingIndexLayout,
                xConstraint: Constraint.Constant(0),
                yConstraint: Constraint.Constant(0),
                widthConstraint: Constraint.RelativeToParent(parent => parent.Width),
                heightConstraint: Constraint.RelativeToParent(parent => parent.Height)
            );

            // Build the page.
            Content = mainView;
        }
    }
}
