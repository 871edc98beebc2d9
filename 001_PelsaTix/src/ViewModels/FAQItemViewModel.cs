/*
 * Loads the FAQ entries for one topic from a web service and exposes them as an observable list
 * for binding. The constructor sets the title, marks the model busy and starts GetItem on a
 * background task. GetItem requests the service, deserializes the XML reply into FAQItem objects
 * and posts each non-null one to the main thread for adding to QList, then clears IsBusy.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Net;
using System.Runtime.Serialization.Json;
using System.Runtime.Serialization;
using System.Text;
using System.Threading.Tasks;
using com.LanvoTo.FAQService;
using Essentials = Xamarin.Essentials;

namespace PelsaTix.ViewModels
{
    public class FAQItemViewModel : ViewModelBase
    {

        private ObservableCollection<FAQItem> _qList;
        public ObservableCollection<FAQItem> QList
        {
            get => _qList;
            set
            {
                _qList = value;
                // Raising the notification lets bound views pick up a replaced collection
                // instance, not only changes to its items.
                OnPropertyChanged(nameof(QList));
            }
        }
        public FAQItemViewModel(FAQTopic topic)
        {
            IsBusy = true;
            QList = new ObservableCollection<FAQItem>();
            Title = topic.TopicTitle;
            // Fetch runs on a separate task so the constructor returns at once; QList items are
            // then added on the UI thread.
            new Task(() =>
            {
                GetItem(topic.TopicID.ToString());
            }).Start();
        }

        public void OnAppearing()
        {
            CheckLoginStatus();
        }

        public void GetItem(string topic)
        {
            // Every platform other than iOS sends "2" as platformType.
            string platform = Essentials.DeviceInfo.Platform == Essentials.DevicePlatform.iOS ? "1" : "2";
            string response = null;
            string URI = $"https://www.jobboard.example/services/FAQService.svc/Get?topic=" +
                $"{topic}&platformType={platform}";

            try
            {
                // retry up to 3 times
                for (int i = 0; response == null && i < 3; i++)
                {
                    HttpWebRequest req = (HttpWebRequest)WebRequest.Create(URI);
                    req.ContentType = "text/xml";
                    req.Timeout = 30000;  // set timeout to 30 seconds

                    // The loop condition ends retries at the first non-null reply, so at most
                    // three requests are sent.
                    response = SendRequest(req);
                }

                // deserialize result
                if (!string.IsNullOrEmpty(response))
                {
                    FAQItem[] items;
                    using (MemoryStream ms = new MemoryStream(new UTF8Encoding().GetBytes(response)))
                    {
                        DataContractSerializer ser = new DataContractSerializer(typeof(FAQItem[]));
                        items = (FAQItem[])ser.ReadObject(ms);
                    }
                    foreach (FAQItem item in items)
                    {
                        if (item != null)
                        {
                            // Adds go through the main thread because QList is bound to the UI;
                            // they are queued, so some may land after IsBusy is set false.
                            Essentials.MainThread.BeginInvokeOnMainThread(() => QList.Add(item));
                        }
                    }
                }
            }
            catch (WebException ex)
            {
                // On a web error the list keeps whatever it held, and IsBusy is still cleared
                // below.
                Console.WriteLine($"Error getting FAQ items, {ex.Message}");
            }
            IsBusy = false;
        }
    }
}
