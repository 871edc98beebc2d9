namespace com.LanvoTo.FAQService {
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.3-preview3.21351.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="FAQTopic", Namespace="http://xml.lanvoto.com/services")]
    public class FAQTopic {
        
        private int TopicIDField;
        
        private string TopicTitleField;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public int TopicID {
            get {
                return this.TopicIDField;
            }
            set {
                this.TopicIDField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public string TopicTitle {
            get {
                return this.TopicTitleField;
            }
            set {
                this.TopicTitleField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.3-preview3.21351.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="FAQItem", Namespace="http://xml.lanvoto.com/services")]
    public class FAQItem {
        
        private string FAQQuestionField;
        
        private string FAQAnswerField;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public string FAQQuestion {
            get {
                return this.FAQQuestionField;
            }
            set {
                this.FAQQuestionField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string FAQAnswer {
            get {
                return this.FAQAnswerField;
            }
            set {
                this.FAQAnswerField = value;
            }
        }
    }
}
