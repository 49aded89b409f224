namespace VO3.BusinessObjects.Belletec.License {
    using System.Xml.Serialization;
    using System;
    using System.Diagnostics;
    using System.ComponentModel;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://license.belletec.com/soap/LicenseServer")]
    public partial class LicenseObject : object, System.ComponentModel.INotifyPropertyChanged {
        
        private string applicationTypeField;
        private int serialNumberField;
        private long register0Field;
        private long register1Field;
        private long register2Field;
        private long register3Field;
        private long register4Field;
        private long register5Field;
        private long register6Field;
        private long register7Field;
        private long register8Field;
        private long register9Field;
        private long register10Field;
        private long register11Field;
        private long register12Field;
        private long register13Field;
        private long register14Field;
        private long register15Field;
        
        public string ApplicationType {
            get {
                return this.applicationTypeField;
            }
            set {
                this.applicationTypeField = value;
                this.RaisePropertyChanged("ApplicationType");
            }
        }
        
        public int SerialNumber {
            get {
                return this.serialNumberField;
            }
            set {
                this.serialNumberField = value;
                this.RaisePropertyChanged("SerialNumber");
            }
        }
        
        public long Register0 {
            get {
                return this.register0Field;
            }
            set {
                this.register0Field = value;
                this.RaisePropertyChanged("Register0");
            }
        }
        
        public long Register1 {
            get {
                return this.register1Field;
            }
            set {
                this.register1Field = value;
                this.RaisePropertyChanged("Register1");
            }
        }
        
        public long Register2 {
            get {
                return this.register2Field;
            }
            set {
                this.register2Field = value;
                this.RaisePropertyChanged("Register2");
            }
        }
        
        public long Register3 {
            get {
                return this.register3Field;
            }
            set {
                this.register3Field = value;
                this.RaisePropertyChanged("Register3");
            }
        }
        
        public long Register4 {
            get {
                return this.register4Field;
            }
            set {
                this.register4Field = value;
                this.RaisePropertyChanged("Register4");
            }
        }
        
        public long Register5 {
            get {
                return this.register5Field;
            }
            set {
                this.register5Field = value;
                this.RaisePropertyChanged("Register5");
            }
        }
        
        public long Register6 {
            get {
                return this.register6Field;
            }
            set {
                this.register6Field = value;
                this.RaisePropertyChanged("Register6");
            }
        }
        
        public long Register7 {
            get {
                return this.register7Field;
            }
            set {
                this.register7Field = value;
                this.RaisePropertyChanged("Register7");
            }
        }
        
        public long Register8 {
            get {
                return this.register8Field;
            }
            set {
                this.register8Field = value;
                this.RaisePropertyChanged("Register8");
            }
        }
        
        public long Register9 {
            get {
                return this.register9Field;
            }
            set {
                this.register9Field = value;
                this.RaisePropertyChanged("Register9");
            }
        }
        
        public long Register10 {
            get {
                return this.register10Field;
            }
            set {
                this.register10Field = value;
                this.RaisePropertyChanged("Register10");
            }
        }
        
        public long Register11 {
            get {
                return this.register11Field;
            }
            set {
                this.register11Field = value;
                this.RaisePropertyChanged("Register11");
            }
        }
        
        public long Register12 {
            get {
                return this.register12Field;
            }
            set {
                this.register12Field = value;
                this.RaisePropertyChanged("Register12");
            }
        }
        
        public long Register13 {
            get {
                return this.register13Field;
            }
            set {
                this.register13Field = value;
                this.RaisePropertyChanged("Register13");
            }
        }
        
        public long Register14 {
            get {
                return this.register14Field;
            }
            set {
                this.register14Field = value;
                this.RaisePropertyChanged("Register14");
            }
        }
        
        public long Register15 {
            get {
                return this.register15Field;
            }
            set {
                this.register15Field = value;
                this.RaisePropertyChanged("Register15");
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
