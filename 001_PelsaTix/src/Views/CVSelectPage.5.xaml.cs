/*
 * Builds the row template for a list of CV items: each row is a ViewCell holding a checkbox bound
 * two-way to the item's Selected flag, the item's name and date labels, and a tap recognizer whose
 * command parameter is the row's item.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using Xamarin.CommunityToolkit.Extensions;
using PelsaTix.Models;
using PelsaTix.Behaviors;
using PelsaTix.Views;
using System.IO.Compression;
using PelsaTix.Services;
using PelsaTix.Popups;
using Rg.Plugins.Popup.Extensions;
using PelsaTix.ViewModels;

namespace PelsaTix.Views
{
    public partial class CVSelectPage : ContentPage
    {
        internal static DataTemplate CreateCVItemTemplate()
        {
            // The factory lambda runs for each cell the list creates, so every row gets its own
            // controls and bindings.
            return new DataTemplate(() =>
            {
                var selectedBox = new CheckBox();
                // TwoWay writes checkbox changes back to the item's Selected property; paths
                // resolve against the cell's BindingContext, which is the item.
                selectedBox.SetBinding(CheckBox.IsCheckedProperty, nameof(CVModel.Selected), BindingMode.TwoWay);

                var nameLabel = new Label();
                nameLabel.SetBinding(Label.TextProperty, nameof(CVModel.Name));

                var dateLabel = new Label();
                dateLabel.SetBinding(Label.TextProperty, nameof(CVModel.DateString));

                var tap = new TapGestureRecognizer();
                // The "." path binds the whole item rather than one of its properties.
                tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");

                var layout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Children =
                    {
                        selectedBox,
                        new StackLayout
                        {
                            Children = { nameLabel, dateLabel }
                        }
                    }
                };
                // The recognizer sits on the outer layout so a tap anywhere on the row is caught.
                layout.GestureRecognizers.Add(tap);

                return new ViewCell { View = layout };
            });
        }
    }
}
