/*
 * A popup that shows filter values as selectable sort items and writes the chosen values into a
 * shared sort-page state cache before it closes itself. The constructor turns the incoming
 * FilterValueModel list into SortItemModel rows, with the default entry first. It routes each
 * row's property changes to a handler that sees the whole list, and wires search, background tap,
 * cancel, sort and defaults to ClosePage. ClosePage clears the cache, stores the given list in it
 * when one is passed, and then pops the popup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PelsaTix.Models;
using Xamarin.Forms.Xaml;
using Xamarin.Forms;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Task = System.Threading.Tasks.Task;

namespace PelsaTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SortListPage : PopupPage
    {
        public SortListPage(List<FilterValueModel> data, List<FilterValueModel> defaultData, string type)
        {
            InitializeComponent();

            // Selection-style types get three rows of height per item and every other type gets
            // two.
            int rowCount =
                type == FilterValueModel.FilterType.SINGLE ||
                type == FilterValueModel.FilterType.MULTIPLE ||
                type == FilterValueModel.FilterType.MULTIPLE_WITH_HEADERS
                ? 3
                : 2;
            // For example, four items of a SINGLE type give 100 + 4 * 3 * 50 = 700.
            grid.HeightRequest = 100 + (data.Count * rowCount *  50);

            var selectData = new List<SortItemModel>();
            // Only the first default entry becomes a row. If there is none, the list starts with
            // the regular items.
            var defaultItem = data.Where(e => e.IsDefault).FirstOrDefault();
            if (defaultItem != null)
            {
                selectData.Add(new SortItemModel() 
                { 
                    Name = defaultItem.Text,
                    Values = defaultItem.SubValues,
                    ID = defaultItem.ID,
                    IsDefault = true,
                    Type = type
                });
            }

            var regularItems = data.Where(e => !e.IsDefault).ToList();

            // The header comes from the first non-default entry, or else from the first entry. It
            // is null when data is empty.
            HeaderLabel.Text = regularItems.FirstOrDefault()?.Header ?? data.FirstOrDefault()?.Header;


            regularItems.ForEach(item =>
            {
                selectData.Add(new SortItemModel() 
                {
                    Name = item.Text,
                    Values = item.SubValues,
                    ID = item.ID,
                    IsDefault = false,
                    Type = type
                });
            });

            selectData.ForEach(item =>
            {
                // Each row's handler gets the full selectData list, so a change on one row can be
                // weighed against its siblings.
                item.PropertyChanged += (s, e) =>
                {
                    if (type == FilterValueModel.FilterType.SINGLE)
                    {
                        (s as SortItemModel).OnSinglePropertyChange(e, selectData);
                    }
                    else
                    {
                        (s as SortItemModel).OnPropertyChange(e, selectData);
                    }
                };
            });

            SortType.BindingContext = type;
            ItemList.ItemsSource = selectData;

            BackgroundClosePopupGesture.Tapped += (s, e) =>
            {
                // In MULTIPLE mode, tapping outside with nothing selected shows a warning and
                // keeps the popup open.
                if (type == FilterValueModel.FilterType.MULTIPLE && selectData.Where(i => i.Selected == true).Count() == 0)
                {
                    App.Current.MainPage.DisplayAlert("Warning!", "Please, at least one filter should be selected.", "OK");
                    return;
                }

                ClosePage(data, selectData);
            };

            // With no data, ClosePage only clears the cache, so cancelling leaves the cache empty.
            ButtonCancel.Clicked += (s, e) => ClosePage(/* no data*/);

            DefaultsButton.Clicked += (s, e) =>
            {
                selectData.ForEach(item =>
                {
                    // These two types use only the first default entry. Only the row with its ID
                    // stays selected, and every row takes its SubValues.
                    if (type == FilterValueModel.FilterType.SINGLE || type == FilterValueModel.FilterType.MULTIPLE_WITH_HEADERS)
                    {
                        var singleDefaultItem = defaultData.FirstOrDefault();
                        item.Selected = singleDefaultItem.ID == item.ID ? true : false;
                        item.SubValues = singleDefaultItem.SubValues;

                        return;
                    }

                    // For the other types, rows whose ID matches any default entry are selected
                    // and renamed to that entry's SubValue. Rows with no match keep their current
                    // state.
                    defaultData.ForEach(def =>
                    {
                        if (item.ID == def.ID)
                        {
                            item.Selected = true;
                            item.Name = def.SubValue;
                        }
                    });
                });

                // MULTIPLE and SINGLE close with defaultData as the stored result. Any other type
                // leaves the popup open.
                switch(type)
                {
                    case FilterValueModel.FilterType.MULTIPLE:
                        ClosePage(defaultData, selectData);

                        return;
                    case FilterValueModel.FilterType.MULTIPLE_WITH_HEADERS:
                        // This refers to the same list as data, so the loop below changes the
                        // caller's entries in place.
                        var mergedData = data;
                        selectData.ForEach(item =>
                        {
                            var currentItem = mergedData.Where(i => i.ID == item.ID).FirstOrDefault();
                            currentItem.Selected = item.Selected;
                            currentItem.SubValues = item.SubValues;
                        });

                        ClosePage(mergedData, selectData);

                        return;
                    case FilterValueModel.FilterType.SINGLE:
                        ClosePage(defaultData, selectData);

                        return;
                    default: 
                        return;
                }
            };

            Search.TextChanged += (s, e) =>
            {
                // Blank or whitespace-only text restores the full list and hides the empty-results
                // image. Any other text is matched case-insensitively as a substring of each row's
                // Name.
                if (e.NewTextValue != null && e.NewTextValue.Trim().Length > 0)
                {
                    var filtered = selectData.Where(i => i.Name.ToLower().Contains(e.NewTextValue.ToLower())).ToList();
                    EmptyResultsImage.IsVisible = filtered.Count == 0;
                    ItemList.ItemsSource = filtered;
                }
                else
                {
                    EmptyResultsImage.IsVisible = false;
                    ItemList.ItemsSource = selectData;
                }
                
            };

            // This also closes without data, which empties the cache just like cancel.
            ButtonSort.Clicked += (s, e) => ClosePage(/* no data*/);
        }

        protected override void OnDisappearing()
        {
            System.Diagnostics.Debug.WriteLine("--OnDisappearing");

            base.OnDisappearing();

            // Records that the popup has been shown and closed, in app properties under this
            // page's name.
            StorageLocator.AppPropertiesStorage.AddToAppProperties("SortListPage", true);
        }

        /// <summary>
        /// Declared async void, so callers continue before the pop finishes. Every call in this
        /// class that passes data also passes mapData, which the loop below needs for unselected
        /// entries.
        /// </summary>
        public async void ClosePage(List<FilterValueModel> data = null, List<SortItemModel> mapData = null)
        {
            // The cache is cleared first, so a call without data leaves it empty.
            StorageLocator.SearchPageState.SortPageStateCache.SelectedData.Clear();

            if (data != null)
            {
                data.ForEach(item =>
                {
                    if (item.Selected == true && item.Type == FilterValueModel.FilterType.MULTIPLE_WITH_HEADERS)
                    {
                        StorageLocator.SearchPageState.SortPageStateCache.SelectedData.Add(data.Where(e => e.Text == "My Profile").FirstOrDefault());

                    }

                    // For an unselected entry, each sub-value's selections are cleared, and the
                    // entry's SubValues are reset to the Values of the row with the same ID.
                    if (item.Selected == false)
                    {
                        foreach (var subItem in item.SubValues)
                        {
                            subItem.SelectedData.Clear();

                            mapData.ForEach(mapItem =>
                            {
                                if (item.ID == mapItem.ID)
                                {
                                    item.SubValues = mapItem.Values;
                                }
                            });
                        }
                    }
                });

                // The cache now holds the passed list itself, replacing the list that was cleared
                // above.
                StorageLocator.SearchPageState.SortPageStateCache.SelectedData = data;
            }

            StorageLocator.SearchPageState.SortPageStateCache.SelectedData.ForEach(x =>
            {
                System.Diagnostics.Debug.WriteLine("--SelectedData-{0}- Version", x);
                x.SubValues.ForEach(subValue =>
                {
                    System.Diagnostics.Debug.WriteLine("--SelectedData-{0}- SubValue", subValue);
                    subValue.SelectedData.ForEach(selected => System.Diagnostics.Debug.WriteLine("--SelectedData-{0}- SelectedData", selected));
                });
            });

            // The popup is popped only after the cache has been written, so anything reading it on
            // return sees the final state.
            await PopupNavigation.Instance.PopAsync();
        }

    }
}
