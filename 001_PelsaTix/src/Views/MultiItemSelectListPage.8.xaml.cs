/*
 * Builds, in code, the view shown for each item of a selectable list. The view is a zero-spacing
 * vertical stack holding two pill-shaped frames. Only one frame is visible at a time, chosen by
 * the item's Selected value. Both frames show the item's Text and send taps to the SelectCommand
 * of the nearest ancestor MultiItemSelectListViewModel, passing the item itself. Styles and the
 * converter are looked up by key through FindResource, so LoadDataTemplate throws unless
 * InvertBool, Pill, PillSelected and FontLabel can all be found.
 */
using PelsaTix.Models;
using PelsaTix.ViewModels;
using Rg.Plugins.Popup.Pages;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelsaTix.Views
{
    public partial class MultiItemSelectListPage : PopupPage {
        private sealed partial class ab {
            internal sealed partial class ac {
                internal sealed partial class ae {
                    internal object LoadDataTemplate() {
                        var stack = new StackLayout
                        {
                            Padding = new Thickness(0),
                            Spacing = 0,
                            Margin = new Thickness(0)
                        };

                        var unselectedFrame = new Frame();
                        // The InvertBool converter shows this frame only while Selected is false.
                        // When Selected becomes true it hides, and the frame built below shows, so
                        // the two never appear together.
                        unselectedFrame.SetBinding(VisualElement.IsVisibleProperty, new Binding("Selected", converter: (IValueConverter)FindResource("InvertBool")));
                        unselectedFrame.Style = (Style)FindResource("Pill");
                        var unselectedTap = new TapGestureRecognizer();
                        // The frame's own binding context is the item, so this relative source
                        // climbs the binding contexts to reach the list's view model, where
                        // SelectCommand lives.
                        unselectedTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("SelectCommand", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(MultiItemSelectListViewModel))));
                        // Binding to "." passes the whole item as the command parameter, so the
                        // command knows which item was tapped.
                        unselectedTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                        unselectedFrame.GestureRecognizers.Add(unselectedTap);
                        var unselectedGrid = new Grid();
                        // A single Auto column sizes the pill to the width of the label's text.
                        unselectedGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                        var unselectedLabel = new Label();
                        Grid.SetColumn(unselectedLabel, 0);
                        unselectedLabel.Style = (Style)FindResource("FontLabel");
                        unselectedLabel.TextColor = new Color(0.12941177189350128, 0.1411764770746231, 0.15294118225574493, 1);
                        unselectedLabel.FontSize = 17;
                        unselectedLabel.SetBinding(Label.TextProperty, new Binding("Text"));
                        unselectedGrid.Children.Add(unselectedLabel);
                        unselectedFrame.Content = unselectedGrid;
                        stack.Children.Add(unselectedFrame);

                        // This frame mirrors the one above but binds Selected directly and uses
                        // the PillSelected style with white text. Both frames invoke the same
                        // command, so what a tap does is decided by the command, not by this view.
                        var selectedFrame = new Frame();
                        selectedFrame.SetBinding(VisualElement.IsVisibleProperty, new Binding("Selected"));
                        selectedFrame.Style = (Style)FindResource("PillSelected");
                        var selectedTap = new TapGestureRecognizer();
                        selectedTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("SelectCommand", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(MultiItemSelectListViewModel))));
                        selectedTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                        selectedFrame.GestureRecognizers.Add(selectedTap);
                        var selectedGrid = new Grid();
                        selectedGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                        var selectedLabel = new Label();
                        Grid.SetColumn(selectedLabel, 0);
                        selectedLabel.Style = (Style)FindResource("FontLabel");
                        selectedLabel.TextColor = Color.White;
                        selectedLabel.FontSize = 17;
                        selectedLabel.SetBinding(Label.TextProperty, new Binding("Text"));
                        selectedGrid.Children.Add(selectedLabel);
                        selectedFrame.Content = selectedGrid;
                        stack.Children.Add(selectedFrame);

                        return stack;
                    }

                    private object FindResource(string key) {
                        // When parentValues is null, the search goes straight to the application
                        // resources.
                        if (parentValues != null)
                        {
                            foreach (var parent in parentValues)
                            {
                                // The first match wins, so entries earlier in parentValues take
                                // precedence over later ones and over the application's resources.
                                if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out var value))
                                    return value;
                            }
                        }
                        // A null Application.Current falls through to the exception below, as does
                        // a key that no resource dictionary holds.
                        if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out var appValue))
                            return appValue;
                        throw new KeyNotFoundException($"StaticResource not found for key {key}");
                    }
                }
            }
        }
    }
}
