namespace Briradex.DynamicRetail.Signature.at.gv.bmf.finanzonline {
    using System.Diagnostics;
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="rkdbServiceBinding", Namespace="https://finanzonline.bmf.gv.at/rkdb")]
    public class rkdbService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private System.Threading.SendOrPostCallback rkdbOperationCompleted;

        private bool useDefaultCredentialsSetExplicitly;

        /// <remarks/>
        public rkdbService() {
            this.Url = global::Briradex.DynamicRetail.Signature.Properties.Settings.Default.Briradex_DynamicRetail_Signature_BMFCommunication_RkdbService_rkdbService;
            if ((this.IsLocalFileSystemWebService(this.Url) == true)) {
                this.UseDefaultCredentials = true;
                this.useDefaultCredentialsSetExplicitly = false;
            }
            else {
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }

        /// <remarks/>
        public new string Url {
            get {
                return base.Url;
            }
            set {
                if ((((this.IsLocalFileSystemWebService(base.Url) == true) 
                            && (this.useDefaultCredentialsSetExplicitly == false)) 
                            && (this.IsLocalFileSystemWebService(value) == false))) {
                    base.UseDefaultCredentials = false;
                }
                base.Url = value;
            }
        }
        
        /// <remarks/>
        public new bool UseDefaultCredentials {
            get {
                return base.UseDefaultCredentials;
            }
            set {
                base.UseDefaultCredentials = value;
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }
        
        /// <remarks/>
        public event rkdbCompletedEventHandler rkdbCompleted;

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("rkdb", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Bare)]
        [return: System.Xml.Serialization.XmlElementAttribute("rkdbResponse", Namespace="https://finanzonline.bmf.gv.at/rkdb")]
        public rkdbResponse rkdb([System.Xml.Serialization.XmlElementAttribute(Namespace="https://finanzonline.bmf.gv.at/rkdb")] rkdbRequest rkdbRequest) {
            object[] results = this.Invoke("rkdb", new object[] {
                        rkdbRequest});
            return ((rkdbResponse)(results[0]));
        }
        
        /// <remarks/>
        public void rkdbAsync(rkdbRequest rkdbRequest) {
            this.rkdbAsync(rkdbRequest, null);
        }
        
        /// <remarks/>
        public void rkdbAsync(rkdbRequest rkdbRequest, object userState) {
            if ((this.rkdbOperationCompleted == null)) {
                this.rkdbOperationCompleted = new System.Threading.SendOrPostCallback(this.OnrkdbOperationCompleted);
            }
            this.InvokeAsync("rkdb", new object[] {
                        rkdbRequest}, this.rkdbOperationCompleted, userState);
        }
        
        private void OnrkdbOperationCompleted(object arg) {
            if ((this.rkdbCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.rkdbCompleted(this, new rkdbCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }
        
        private bool IsLocalFileSystemWebService(string url) {
            if (((url == null) 
                        || (url == string.Empty))) {
                return false;
            }
            System.Uri wsUri = new System.Uri(url);
            if (((wsUri.Port >= 1024) 
                        && (string.Compare(wsUri.Host, "localHost", System.StringComparison.OrdinalIgnoreCase) == 0))) {
                return true;
            }
            return false;
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="https://finanzonline.bmf.gv.at/rkdb")]
    public class rkdbRequest {
        
        private string tidField;
        
        private string benidField;
        
        private string idField;
        
        private art_uebermittlung art_uebermittlungField;
        
        private bool erzwinge_asynchronField;
        
        private bool erzwinge_asynchronFieldSpecified;
        
        private object itemField;

        /// <remarks/>
        public string tid {
            get {
                return this.tidField;
            }
            set {
                this.tidField = value;
            }
        }
        
        /// <remarks/>
        public string benid {
            get {
                return this.benidField;
            }
            set {
                this.benidField = value;
            }
        }
        
        /// <remarks/>
        public string id {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
            }
        }
        
        /// <remarks/>
        public art_uebermittlung art_uebermittlung {
            get {
                return this.art_uebermittlungField;
            }
            set {
                this.art_uebermittlungField = value;
            }
        }
        
        /// <remarks/>
        public bool erzwinge_asynchron {
            get {
                return this.erzwinge_asynchronField;
            }
            set {
                this.erzwinge_asynchronField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool erzwinge_asynchronSpecified {
            get {
                return this.erzwinge_asynchronFieldSpecified;
            }
            set {
                this.erzwinge_asynchronFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("rkdb", typeof(rkdb))]
        [System.Xml.Serialization.XmlElementAttribute("status_ggs", typeof(status_ggs))]
        [System.Xml.Serialization.XmlElementAttribute("status_kasse", typeof(status_kasse))]
        [System.Xml.Serialization.XmlElementAttribute("status_see", typeof(status_see))]
        public object Item {
            get {
                return this.itemField;
            }
            set {
                this.itemField = value;
            }
        }
    }
}
