/*
 * Builds a list-row template with name and licence text on the left and a circular forward-arrow
 * badge on the right, and looks up the styles and colours it needs. CreateUserCell binds its
 * labels to the row's item by property name and attaches a destructive remove action handled by
 * OnDeleteUserClicked. FindResource supplies each style and colour, checking the page before the
 * application.
 */
using sollaza.Utils;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XFShapeView;

namespace sollaza
{
	public partial class Connection : ContentPage
	{
		private ViewCell CreateUserCell()
		{
			var cell = new ViewCell { Height = 70d };

			var deleteItem = new MenuItem();
			deleteItem.Clicked += OnDeleteUserClicked;
			deleteItem.Text = Translate("remove");
			deleteItem.IsDestructive = true;
			// Binding "." passes the whole bound item as the command parameter, so the click
			// handler receives the row's object rather than one of its fields.
			deleteItem.SetBinding(MenuItem.CommandParameterProperty, ".");
			cell.ContextActions.Add(deleteItem);

			var grid = new Grid { ColumnSpacing = 0d };
			// Star widths split the row 5:1. For example, a 360-unit-wide row gives the text
			// column 300 and the arrow column 60.
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

			var infoLayout = new StackLayout
			{
				Orientation = StackOrientation.Vertical,
				Padding = new Thickness(20d, 15d, 0d, 15d)
			};
			Grid.SetColumn(infoLayout, 0);

			var nameLayout = new StackLayout { Orientation = StackOrientation.Horizontal };

			// If a style key is missing, FindResource returns null, and the cast leaves Style null
			// so the label keeps its default look.
			var firstNameLabel = new Label
			{
				TextColor = new Color(0d, 0.21176470816135406, 0.4000000059604645, 1d),
				VerticalOptions = LayoutOptions.Center,
				Style = (Style)FindResource("oswaldSemiBoldLabelStyle")
			};
			firstNameLabel.SetBinding(Label.TextProperty, "firstName");
			nameLayout.Children.Add(firstNameLabel);

			var lastNameLabel = new Label
			{
				TextColor = new Color(0d, 0.21176470816135406, 0.4000000059604645, 1d),
				VerticalOptions = LayoutOptions.Center,
				Style = (Style)FindResource("oswaldSemiBoldLabelStyle")
			};
			lastNameLabel.SetBinding(Label.TextProperty, "lastName");
			nameLayout.Children.Add(lastNameLabel);

			infoLayout.Children.Add(nameLayout);

			var licenceLabel = new Label
			{
				HorizontalOptions = LayoutOptions.StartAndExpand,
				TextColor = Color.Gray,
				Margin = new Thickness(0d, -7d, 0d, 0d),
				VerticalTextAlignment = TextAlignment.Start,
				VerticalOptions = LayoutOptions.StartAndExpand,
				Style = (Style)FindResource("oswaldLightLabelStyle")
			};
			licenceLabel.SetBinding(Label.TextProperty, "num_licence");
			infoLayout.Children.Add(licenceLabel);

			grid.Children.Add(infoLayout);

			var arrowShape = new ShapeView
			{
				WidthRequest = 50d,
				HeightRequest = 50d,
				ShapeType = ShapeType.Circle,
				Color = (Color)FindResource("SecondaryBlue"),
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				VerticalOptions = LayoutOptions.CenterAndExpand
			};
			Grid.SetColumn(arrowShape, 1);
			arrowShape.Content = new Image
			{
				Source = "ic_action_arrow_forward.png",
				VerticalOptions = LayoutOptions.CenterAndExpand
			};
			grid.Children.Add(arrowShape);

			cell.View = grid;
			return cell;
		}

		private object FindResource(string key)
		{
			object value;
			// A page-level resource wins over an application-level one with the same key, and null
			// comes back when neither has it.
			if (Resources != null && Resources.TryGetValue(key, out value))
				return value;
			if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
				return value;
			return null;
		}
	}

}
