/*
 * Wraps one application question from the job application service, copying its code, current
 * answer, options, required flag and text. Only Validation raises PropertyChanged, so a view can
 * show or clear a validation message for the question. The copied fields change silently if they
 * are reassigned later.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using com.lanvoto.JobAppService;

namespace PelsaTix.Models
{
    public class QuestionModel : INotifyPropertyChanged
    {
        private string _validation;

        public QuestionModel(Question q)
        {
            Code = q.Code;
            CurrentAnswer = q.CurrentAnswer;
            Options = q.Options;
            Required = q.Required;
            Text = q.Text;
        }

        /// <summary>
        /// Leaves Code, CurrentAnswer, Options and Text null and Required false until the caller
        /// fills them in.
        /// </summary>
        public QuestionModel()
        {

        }

        public string Code { get; set; }

        public string CurrentAnswer { get; set; }

        public OptionList Options { get; set; }

        public bool Required { get; set; }

        public string Text { get; set; }

        /// <summary>
        /// This is the only notifying property, so setting it is what updates a bound validation
        /// message.
        /// </summary>
        public string Validation
        {
            get { return _validation; }
            set
            {
                _validation = value;
                RaisePropertyChanged(nameof(Validation));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public void RaisePropertyChanged([CallerMemberName]string propertyName = "")
        {
            var changed = PropertyChanged;
            if (changed != null)
            {
                changed(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
