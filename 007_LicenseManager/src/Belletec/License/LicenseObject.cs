using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;
#pragma warning disable 1591

namespace LicenseManager.Belletec.License
{

	[GeneratedCodeAttribute("System.Xml", "4.0.30319.18408")]
	[SerializableAttribute()]
	[DebuggerStepThroughAttribute()]
	[DesignerCategoryAttribute("code")]
	[SoapTypeAttribute(Namespace = "http://license.licensing-vendor.example/soap/LicenseServer")]
	public partial class LicenseObject : INotifyPropertyChanged
	{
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

		private int? networkMaxUsersField;

		private string expiryDateField;

		public string ApplicationType
		{
			get { return applicationTypeField; }
			set
			{
				applicationTypeField = value;
				RaisePropertyChanged("ApplicationType");
			}
		}

		public int SerialNumber
		{
			get { return serialNumberField; }
			set
			{
				serialNumberField = value;
				RaisePropertyChanged("SerialNumber");
			}
		}

		public long Register0
		{
			get { return register0Field; }
			set
			{
				register0Field = value;
				RaisePropertyChanged("Register0");
			}
		}

		public long Register1
		{
			get { return register1Field; }
			set
			{
				register1Field = value;
				RaisePropertyChanged("Register1");
			}
		}

		public long Register2
		{
			get { return register2Field; }
			set
			{
				register2Field = value;
				RaisePropertyChanged("Register2");
			}
		}

		public long Register3
		{
			get { return register3Field; }
			set
			{
				register3Field = value;
				RaisePropertyChanged("Register3");
			}
		}

		public long Register4
		{
			get { return register4Field; }
			set
			{
				register4Field = value;
				RaisePropertyChanged("Register4");
			}
		}

		public long Register5
		{
			get { return register5Field; }
			set
			{
				register5Field = value;
				RaisePropertyChanged("Register5");
			}
		}

		public long Register6
		{
			get { return register6Field; }
			set
			{
				register6Field = value;
				RaisePropertyChanged("Register6");
			}
		}

		public long Register7
		{
			get { return register7Field; }
			set
			{
				register7Field = value;
				RaisePropertyChanged("Register7");
			}
		}

		public long Register8
		{
			get { return register8Field; }
			set
			{
				register8Field = value;
				RaisePropertyChanged("Register8");
			}
		}

		public long Register9
		{
			get { return register9Field; }
			set
			{
				register9Field = value;
				RaisePropertyChanged("Register9");
			}
		}

		public long Register10
		{
			get { return register10Field; }
			set
			{
				register10Field = value;
				RaisePropertyChanged("Register10");
			}
		}

		public long Register11
		{
			get { return register11Field; }
			set
			{
				register11Field = value;
				RaisePropertyChanged("Register11");
			}
		}

		public long Register12
		{
			get { return register12Field; }
			set
			{
				register12Field = value;
				RaisePropertyChanged("Register12");
			}
		}

		public long Register13
		{
			get { return register13Field; }
			set
			{
				register13Field = value;
				RaisePropertyChanged("Register13");
			}
		}

		public long Register14
		{
			get { return register14Field; }
			set
			{
				register14Field = value;
				RaisePropertyChanged("Register14");
			}
		}

		public long Register15
		{
			get { return register15Field; }
			set
			{
				register15Field = value;
				RaisePropertyChanged("Register15");
			}
		}

		[SoapElement(IsNullable = true)]
		public int? NetworkMaxUsers
		{
			get { return networkMaxUsersField; }
			set
			{
				networkMaxUsersField = value;
				RaisePropertyChanged("NetworkMaxUsers");
			}
		}

		[SoapElement(IsNullable = true)]
		public string ExpiryDate
		{
			get { return expiryDateField; }
			set
			{
				expiryDateField = value;
				RaisePropertyChanged("ExpiryDate");
			}
		}


		#region INotifyPropertyChanged Members

		public event PropertyChangedEventHandler PropertyChanged;

		protected void RaisePropertyChanged(string propertyName)
		{
			if (null != PropertyChanged)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		#endregion
	}
}
