/*
 * Holds the state of one job application as a bindable object. It carries the job id and title,
 * several question collections, the CV chosen for the application, the edit mode and the service's
 * application detail. The collection, CV and edit-type setters raise PropertyChanged, so replacing
 * a whole collection refreshes bound views. Adding to an existing ObservableCollection notifies
 * through the collection itself. Every constructor creates a blank CVModel, so CV is non-null
 * after construction. Only the two id-and-title constructors create Questions, ReqQuestions and
 * OpQuestions, and none of them creates FullQuestions.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using com.lanvoto.JobAppService;
using PelsaTix.ViewModels;

namespace PelsaTix.Models
{
    public class JobApplyModel : INotifyPropertyChanged
    {
        private ObservableCollection<QuestionModel> _questions;
        private ObservableCollection<QuestionModel> _fullQuestions;
        private ObservableCollection<QuestionModel> _reqQuestions;
        private ObservableCollection<QuestionModel> _opQuestions;
        private CVModel _cv;
        private JobApplyViewModel.EnumAppEditType _editType; 

        /// <summary>
        /// Starts with empty Questions, ReqQuestions and OpQuestions, so callers can add to them
        /// without null checks.
        /// </summary>
        public JobApplyModel(string id, string title)
        {
            JobID = id;
            JobTitle = title;
            Questions = new ObservableCollection<QuestionModel>();
            ReqQuestions = new ObservableCollection<QuestionModel>();
            OpQuestions = new ObservableCollection<QuestionModel>();
            CV = new CVModel();
        }

        /// <summary>
        /// The list is copied into a new ObservableCollection, so later changes to the passed List
        /// do not appear in Questions. A null list throws ArgumentNullException.
        /// </summary>
        public JobApplyModel(string id, string title, System.Collections.Generic.List<QuestionModel> list)
        {
            JobID = id;
            JobTitle = title;
            Questions = new ObservableCollection<QuestionModel>(list);
            ReqQuestions = new ObservableCollection<QuestionModel>();
            OpQuestions = new ObservableCollection<QuestionModel>();
            CV = new CVModel();
        }

        /// <summary>
        /// JobID, JobTitle and all four question collections stay null until assigned.
        /// </summary>
        public JobApplyModel()
        {
            CV = new CVModel();
        }

        public string JobID { get; set; }

        public string JobTitle { get; set; }

        public ObservableCollection<QuestionModel> Questions
        {
            get { return _questions; }
            set
            {
                _questions = value;
                RaisePropertyChanged(nameof(Questions));
            }
        }

        public ObservableCollection<QuestionModel> FullQuestions
        {
            get { return _fullQuestions; }
            set
            {
                _fullQuestions = value;
                RaisePropertyChanged(nameof(FullQuestions));
            }
        }

        public ObservableCollection<QuestionModel> ReqQuestions
        {
            get { return _reqQuestions; }
            set
            {
                _reqQuestions = value;
                RaisePropertyChanged(nameof(ReqQuestions));
            }
        }

        public ObservableCollection<QuestionModel> OpQuestions
        {
            get { return _opQuestions; }
            set
            {
                _opQuestions = value;
                RaisePropertyChanged(nameof(OpQuestions));
            }
        }

        public CVModel CV
        {
            get { return _cv; }
            set
            {
                _cv = value;
                RaisePropertyChanged(nameof(CV));
            }
        }

        public JobApplyViewModel.EnumAppEditType EditType
        {
            get { return _editType; }
            set
            {
                _editType = value;
                RaisePropertyChanged(nameof(EditType));
            }
        }

        /// <summary>
        /// This property does not raise PropertyChanged, so assigning a new detail does not refresh
        /// bindings.
        /// </summary>
        public JobAppDetail AppDetail { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The handler is read into a local before the null check, so an unsubscribe between the
        /// check and the call cannot throw.
        /// </summary>
        public void RaisePropertyChanged([CallerMemberName]string propertyName = "")
        {
            var changed = PropertyChanged;
            if(changed != null)
            {
                changed(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
