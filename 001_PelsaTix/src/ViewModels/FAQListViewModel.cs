/*
 * Loads the help FAQ for the current platform and exposes it to bindings. The constructor starts
 * GetList on a worker task. GetList fetches the topic list, calls GetItem for each topic to fetch
 * its questions and answers, and hands each finished topic to the main thread. There the topic
 * lands in FAQItems, or in Tips for the topic whose id is 6. IsBusy stays true from construction
 * until the last update GetList posts clears it. ShowOldDesc is chosen from the platform and the
 * iOS major version, and ItemClickCommand opens a page for a tapped topic.
 */
using PelsaTix.Views.Help;
using PelsaTix.Models;
using MvvmHelpers.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Net;
using System.Runtime.Serialization;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using com.LanvoTo.FAQService;

namespace PelsaTix.ViewModels
{
    public class FAQListViewModel : ViewModelBase
    {
        /// <summary>
        /// Bound to topic taps; each tap awaits ItemClick, which pushes a new page for that topic.
        /// </summary>
        public AsyncCommand<FAQTopic> ItemClickCommand { get; }

        private ObservableCollection<FAQTopic> _faqList;
        /// <summary>
        /// The setter raises change notification on every assignment, even of the same instance, so
        /// a binding rebinds to whatever collection is set.
        /// </summary>
        public ObservableCollection<FAQTopic> FAQList
        {
            get => _faqList;
            set
            {
                _faqList = value;
                OnPropertyChanged(nameof(FAQList));
            }
        }

        private ObservableCollection<FAQCustom> _faqItems;
        /// <summary>
        /// Filled one topic at a time on the main thread by GetList, in the order the service lists
        /// topics, so a bound list grows while loading continues.
        /// </summary>
        public ObservableCollection<FAQCustom> FAQItems
        {
            get => _faqItems;
            set
            {
                _faqItems = value;
                OnPropertyChanged(nameof(FAQItems));
            }
        }

        private FAQCustom _tips;
        /// <summary>
        /// Holds the single topic whose id is 6 instead of adding it to FAQItems; stays null until
        /// that topic arrives.
        /// </summary>
        public FAQCustom Tips
        {
            get => _tips;
            set
            {
                _tips = value;
                OnPropertyChanged(nameof(Tips));
            }
        }

        private bool _showOldDesc;
        public bool ShowOldDesc
        {
            get => _showOldDesc;
            set
            {
                _showOldDesc = value;
                OnPropertyChanged(nameof(ShowOldDesc));
            }
        }

        private bool _showTips;
        /// <summary>
        /// Becomes true only when the id 6 topic has been received; nothing here resets it.
        /// </summary>
        public bool ShowTips
        {
            get => _showTips;
            set
            {
                _showTips = value;
                OnPropertyChanged(nameof(ShowTips));
            }
        }

        public FAQListViewModel()
        {
            // Set before the load task starts so the view shows busy at once; the final update
            // posted by GetList clears it.
            IsBusy = true;
            FAQList = new ObservableCollection<FAQTopic>();
            FAQItems = new ObservableCollection<FAQCustom>();
            // Loading starts on a worker thread so the constructor returns at once; only the
            // UI updates are marshalled back to the main thread inside GetList.
            var task = new Task(() => { GetList(); });
            task.Start();

            ItemClickCommand = new AsyncCommand<FAQTopic>(ItemClick);

            // Example: "14.2" gives major 14, so ShowOldDesc is false, while "13.7" gives 13 and
            // true. A version string with no dot gives idx -1, falls back to "0" and so also
            // yields true. Platforms other than iOS and Android keep the default false.
            if (Device.RuntimePlatform == Device.iOS)
            {
                var version = DeviceInfo.VersionString;
                var idx = version.IndexOf(".");
                var firstVer = int.Parse(idx > 0 ? version.Substring(0, idx):"0");
                if (firstVer > 13)
                {
                    ShowOldDesc = false;
                }
                else
                {
                    ShowOldDesc = true;
                }
            }
            else if (Device.RuntimePlatform == Device.Android)
            {
                ShowOldDesc = false;
            }
        }

        public void OnAppearing()
        {
            // Refreshes LoggedIn through the shared base class before the base appearing logic
            // runs.
            CheckLoginStatus();
            base.OnAppearing();
        }

        /// <summary>
        /// Every request here, and each GetItem call per topic, runs on a background thread;
        /// only the results are passed to the main thread.
        /// </summary>
        public async void GetList()
        {
            // Platform code sent to the service: "1" on iOS, "2" for any other platform.
            var platformType = DeviceInfo.Platform == DevicePlatform.iOS ? "1" : "2";

            string responseXml = null;
            string serviceUrl = $"https://www.jobboard.example/services/FAQService.svc/List?platformType={platformType}";

            await Task.Run(() => {
                try
                {
                    // Makes up to three attempts and stops as soon as SendRequest returns a
                    // non-null reply. A WebException on any attempt leaves the loop at once, so
                    // attempts repeat only after a null reply.
                    for (int i = 0; (responseXml == null) && (i < 3); i++)
                    {
                        var webRequest = (HttpWebRequest)WebRequest.Create(serviceUrl);
                        webRequest.ContentType = "text/xml";
                        webRequest.Timeout = 30000;
                        responseXml = SendRequest(webRequest);
                    }
                }
                catch (WebException webEx)
                {
                    System.Console.WriteLine("");
                }

                // A null or empty reply skips parsing, so no topics are added, but IsBusy is still
                // cleared below.
                if (!string.IsNullOrEmpty(responseXml))
                {
                    FAQTopic[] responseObj;

                    // The reply is parsed as a DataContract array of FAQTopic; malformed XML
                    // yields an empty list.
                    try
                    {
                        using (MemoryStream ms = new MemoryStream(new UTF8Encoding().GetBytes(responseXml)))
                        {
                            var dcs = new DataContractSerializer(typeof(FAQTopic[]));
                            responseObj = (FAQTopic[])dcs.ReadObject(ms);
                        }
                    }
                    catch (SerializationException)
                    {
                        responseObj = new FAQTopic[0];
                    }

                    foreach (var r in responseObj)
                    {
                        // Null entries in the parsed array are skipped.
                        if (r != null)
                        {
                            var item = new FAQCustom
                            {
                                Id = r.TopicID,
                                Title = r.TopicTitle,
                                QandAs = new List<Item>(),
                            };

                            // Questions are fetched synchronously on this worker thread, one
                            // request sequence per topic, so topics arrive one after another
                            // rather than in parallel.
                            item.QandAs = GetItem(item.Id.ToString());

                            // item is a new local on each loop pass, so each queued lambda
                            // captures its own topic.
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                if (item.Id == 6)
                                {
                                    Tips = item;
                                    ShowTips = true;
                                }
                                else
                                {
                                    FAQItems.Add(item);
                                }
                            });
                        }
                    }
                }

                // Posted after every topic update has been queued, so busy clears once all topics
                // have been handed to the main thread.
                Device.BeginInvokeOnMainThread(() => IsBusy = false);
            });
        }

        /// <summary>
        /// Blocking fetch of one topic's questions and answers, called from the worker task in
        /// GetList rather than from the main thread. Returns an empty list when no reply arrives.
        /// </summary>
        public List<Item> GetItem(string topic)
        {
            var platformType = DeviceInfo.Platform == DevicePlatform.iOS ? "1" : "2";

            string responseXml = null;
            string serviceUrl = $"https://www.jobboard.example/services/FAQService.svc/Get?topic={topic}&platformType={platformType}";

            List<Item> QList = new List<Item>();

            try
            {
                // Same three-attempt loop as GetList: it stops on the first non-null reply, and a
                // WebException ends all attempts.
                for (int i = 0; (responseXml == null) && (i < 3); i++)
                {
                    var webRequest = (HttpWebRequest)WebRequest.Create(serviceUrl);
                    webRequest.ContentType = "text/xml";
                    webRequest.Timeout = 30000;
                    responseXml = SendRequest(webRequest);
                }
            }
            catch (WebException webEx)
            {
                System.Console.WriteLine("");
            }

            if (!string.IsNullOrEmpty(responseXml))
            {
                FAQItem[] responseObj;

                using (MemoryStream ms = new MemoryStream(new UTF8Encoding().GetBytes(responseXml)))
                {
                    var dcs = new DataContractSerializer(typeof(FAQItem[]));
                    responseObj = (FAQItem[])dcs.ReadObject(ms);
                }

                // Each non-null FAQItem becomes an Item with the question in Id and the answer in
                // Text, keeping the reply's order.
                foreach (var r in responseObj)
                {
                    if (r != null)
                    {
                        QList.Add(new Item { Id = r.FAQQuestion, Text = r.FAQAnswer });
                    }
                }
            }

            return QList;
        }

        async Task ItemClick(FAQTopic topic)
        {
            // Pushes onto the navigation stack of the application's current main page and passes
            // the tapped topic to the new page.
            await Xamarin.Forms.Application.Current.MainPage.Navigation.PushAsync(new FAQItemPage(topic));
        }
    }
}
