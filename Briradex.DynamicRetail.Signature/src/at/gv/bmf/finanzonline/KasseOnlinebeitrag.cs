namespace Briradex.DynamicRetail.Signature.at.gv.bmf.finanzonline
{
	using System.Diagnostics;
	using System.Xml.Serialization;
	using System;
	using System.Xml.Schema;
	using System.CodeDom.Compiler;
	
	
	/// <remarks/>
	[System.SerializableAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="https://finanzonline.bmf.gv.at/rkdb")]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	public class ausfall_ggs
	{
		
		private string satznrField;
		
		private string kundeninfoField;
		
		private art_ob art_obField;
		
		private string obField;
		
		private string zusatz_obField;
		
		private object itemField;
		
		/// <remarks/>
		[System.Xml.Serialization.XmlElementAttribute(DataType="positiveInteger")]
		public string satznr
		{
			get
			{
				return this.satznrField;
			}
			set
			{
				this.satznrField = value;
			}
		}
		
		/// <remarks/>
		public string kundeninfo
		{
			get
			{
				return this.kundeninfoField;
			}
			set
			{
				this.kundeninfoField = value;
			}
		}
		
		/// <remarks/>
		public art_ob art_ob
		{
			get
			{
				return this.art_obField;
			}
			set
			{
				this.art_obField = value;
			}
		}
		
		/// <remarks/>
		public string ob
		{
			get
			{
				return this.obField;
			}
			set
			{
				this.obField = value;
			}
		}
		
		/// <remarks/>
		public string zusatz_ob
		{
			get
			{
				return this.zusatz_obField;
			}
			set
			{
				this.zusatz_obField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlElementAttribute("ausfall", typeof(ausfall))]
		[System.Xml.Serialization.XmlElementAttribute("ausserbetriebnahme", typeof(ausserbetriebnahme))]
		public object Item
		{
			get
			{
				return this.itemField;
			}
			set
			{
				this.itemField = value;
			}
		}
	}
	
	/// <remarks/>
	[System.SerializableAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="https://finanzonline.bmf.gv.at/rkdb")]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	public class ausfall
	{
		
		private int begruendungField;
		
		private System.DateTime beginn_ausfallField;
		
		/// <remarks/>
		public int begruendung
		{
			get
			{
				return this.begruendungField;
			}
			set
			{
				this.begruendungField = value;
			}
		}
		
		/// <remarks/>
		public System.DateTime beginn_ausfall
		{
			get
			{
				return this.beginn_ausfallField;
			}
			set
			{
				this.beginn_ausfallField = value;
			}
		}
	}
	
	/// <remarks/>
	[System.SerializableAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="https://finanzonline.bmf.gv.at/rkdb")]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	public class ausserbetriebnahme
	{
		
		private int begruendungField;
		
		/// <remarks/>
		public int begruendung
		{
			get
			{
				return this.begruendungField;
			}
			set
			{
				this.begruendungField = value;
			}
		}
	}
	
	/// <remarks/>
	[System.SerializableAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="https://finanzonline.bmf.gv.at/rkdb")]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	public class ausfall_kasse
	{
		
		private string satznrField;
		
		private string kundeninfoField;
		
		private string kassenidentifikationsnummerField;
		
		private object itemField;
		
		/// <remarks/>
		[System.Xml.Serialization.XmlElementAttribute(DataType="positiveInteger")]
		public string satznr
		{
			get
			{
				return this.satznrField;
			}
			set
			{
				this.satznrField = value;
			}
		}
		
		/// <remarks/>
		public string kundeninfo
		{
			get
			{
				return this.kundeninfoField;
			}
			set
			{
				this.kundeninfoField = value;
			}
		}
		
		/// <remarks/>
		public string kassenidentifikationsnummer
		{
			get
			{
				return this.kassenidentifikationsnummerField;
			}
			set
			{
				this.kassenidentifikationsnummerField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlElementAttribute("ausfall", typeof(ausfall))]
		[System.Xml.Serialization.XmlElementAttribute("ausserbetriebnahme", typeof(ausserbetriebnahme))]
		public object Item
		{
			get
			{
				return this.itemField;
			}
			set
			{
				this.itemField = value;
			}
		}
	}
	
	/// <remarks/>
	[System.SerializableAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="https://finanzonline.bmf.gv.at/rkdb")]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	public class ausfall_se
	{
		
		private string satznrField;
		
		private string kundeninfoField;
		
		private zertifikatsseriennummer zertifikatsseriennummerField;
		
		private object itemField;
		
		/// <remarks/>
		[System.Xml.Serialization.XmlElementAttribute(DataType="positiveInteger")]
		public string satznr
		{
			get
			{
				return this.satznrField;
			}
			set
			{
				this.satznrField = value;
			}
		}
		
		/// <remarks/>
		public string kundeninfo
		{
			get
			{
				return this.kundeninfoField;
			}
			set
			{
				this.kundeninfoField = value;
			}
		}
		
		/// <remarks/>
		public zertifikatsseriennummer zertifikatsseriennummer
		{
			get
			{
				return this.zertifikatsseriennummerField;
			}
			set
			{
				this.zertifikatsseriennummerField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlElementAttribute("ausfall", typeof(ausfall))]
		[System.Xml.Serialization.XmlElementAttribute("ausserbetriebnahme", typeof(ausserbetriebnahme))]
		public object Item
		{
			get
			{
				return this.itemField;
			}
			set
			{
				this.itemField = value;
			}
		}
	}
	
	/// <remarks/>
	[System.SerializableAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="https://finanzonline.bmf.gv.at/rkdb")]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	public class zertifikatsseriennummer
	{
		
		private bool hexField;
		
		private bool hexFieldSpecified;
		
		private string valueField;
		
		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public bool hex
		{
			get
			{
				return this.hexField;
			}
			set
			{
				this.hexField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool hexSpecified
		{
			get
			{
				return this.hexFieldSpecified;
			}
			set
			{
				this.hexFieldSpecified = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlTextAttribute()]
		public string Value
		{
			get
			{
				return this.valueField;
			}
			set
			{
				this.valueField = value;
			}
		}
	}
	
	/// <remarks/>
	[System.SerializableAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="https://finanzonline.bmf.gv.at/rkdb")]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	public class belegpruefung
	{
		
		private string satznrField;
		
		private string kundeninfoField;
		
		private string belegField;
		
		/// <remarks/>
		[System.Xml.Serialization.XmlElementAttribute(DataType="positiveInteger")]
		public string satznr
		{
			get
			{
				return this.satznrField;
			}
			set
			{
				this.satznrField = value;
			}
		}
		
		/// <remarks/>
		public string kundeninfo
		{
			get
			{
				return this.kundeninfoField;
			}
			set
			{
				this.kundeninfoField = value;
			}
		}
		
		/// <remarks/>
		public string beleg
		{
			get
			{
				return this.belegField;
			}
			set
			{
				this.belegField = value;
			}
		}
	}
	
	/// <remarks/>
	[System.SerializableAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="https://finanzonline.bmf.gv.at/rkdb")]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	public class registrierung_ggs
	{
		
		private string satznrField;
		
		private string kundeninfoField;
		
		private art_ob art_obField;
		
		private string obField;
		
		private string zusatz_obField;
		
		private art_se_ggs art_se_ggsField;
		
		private string itemField;
		
		private ItemChoiceType itemElementNameField;
		
		/// <remarks/>
		[System.Xml.Serialization.XmlElementAttribute(DataType="positiveInteger")]
		public string satznr
		{
			get
			{
				return this.satznrField;
			}
			set
			{
				this.satznrField = value;
			}
		}
		
		/// <remarks/>
		public string kundeninfo
		{
			get
			{
				return this.kundeninfoField;
			}
			set
			{
				this.kundeninfoField = value;
			}
		}
		
		/// <remarks/>
		public art_ob art_ob
		{
			get
			{
				return this.art_obField;
			}
			set
			{
				this.art_obField = value;
			}
		}
		
		/// <remarks/>
		public string ob
		{
			get
			{
				return this.obField;
			}
			set
			{
				this.obField = value;
			}
		}
		
		/// <remarks/>
		public string zusatz_ob
		{
			get
			{
				return this.zusatz_obField;
			}
			set
			{
				this.zusatz_obField = value;
			}
		}
		
		/// <remarks/>
		public art_se_ggs art_se_ggs
		{
			get
			{
				return this.art_se_ggsField;
			}
			set
			{
				this.art_se_ggsField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlElementAttribute("public_key", typeof(string))]
		[System.Xml.Serialization.XmlElementAttribute("zertifikat", typeof(string))]
		[System.Xml.Serialization.XmlChoiceIdentifierAttribute("ItemElementName")]
		public string Item
		{
			get
			{
				return this.itemField;
			}
			set
			{
				this.itemField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public ItemChoiceType ItemElementName
		{
			get
			{
				return this.itemElementNameField;
			}
			set
			{
				this.itemElementNameField = value;
			}
		}
	}
	
	/// <remarks/>
	[System.SerializableAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="https://finanzonline.bmf.gv.at/rkdb")]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	public class registrierung_kasse
	{
		
		private string satznrField;
		
		private string kundeninfoField;
		
		private string kassenidentifikationsnummerField;
		
		private string anmerkungField;
		
		private string benutzerschluesselField;
		
		/// <remarks/>
		[System.Xml.Serialization.XmlElementAttribute(DataType="positiveInteger")]
		public string satznr
		{
			get
			{
				return this.satznrField;
			}
			set
			{
				this.satznrField = value;
			}
		}
		
		/// <remarks/>
		public string kundeninfo
		{
			get
			{
				return this.kundeninfoField;
			}
			set
			{
				this.kundeninfoField = value;
			}
		}
		
		/// <remarks/>
		public string kassenidentifikationsnummer
		{
			get
			{
				return this.kassenidentifikationsnummerField;
			}
			set
			{
				this.kassenidentifikationsnummerField = value;
			}
		}
		
		/// <remarks/>
		public string anmerkung
		{
			get
			{
				return this.anmerkungField;
			}
			set
			{
				this.anmerkungField = value;
			}
		}
		
		/// <remarks/>
		public string benutzerschluessel
		{
			get
			{
				return this.benutzerschluesselField;
			}
			set
			{
				this.benutzerschluesselField = value;
			}
		}
	}
	
	/// <remarks/>
	[System.SerializableAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="https://finanzonline.bmf.gv.at/rkdb")]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	public class registrierung_se
	{
		
		private string satznrField;
		
		private string kundeninfoField;
		
		private art_se art_seField;
		
		private string vda_idField;
		
		private object itemField;
		
		/// <remarks/>
		[System.Xml.Serialization.XmlElementAttribute(DataType="positiveInteger")]
		public string satznr
		{
			get
			{
				return this.satznrField;
			}
			set
			{
				this.satznrField = value;
			}
		}
		
		/// <remarks/>
		public string kundeninfo
		{
			get
			{
				return this.kundeninfoField;
			}
			set
			{
				this.kundeninfoField = value;
			}
		}
		
		/// <remarks/>
		public art_se art_se
		{
			get
			{
				return this.art_seField;
			}
			set
			{
				this.art_seField = value;
			}
		}
		
		/// <remarks/>
		public string vda_id
		{
			get
			{
				return this.vda_idField;
			}
			set
			{
				this.vda_idField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlElementAttribute("zertifikat", typeof(string))]
		[System.Xml.Serialization.XmlElementAttribute("zertifikatsseriennummer", typeof(zertifikatsseriennummer))]
		public object Item
		{
			get
			{
				return this.itemField;
			}
			set
			{
				this.itemField = value;
			}
		}
	}
	
	/// <remarks/>
	[System.SerializableAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="https://finanzonline.bmf.gv.at/rkdb")]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	public class wiederinbetriebnahme_ggs
	{
		
		private string satznrField;
		
		private string kundeninfoField;
		
		private art_ob art_obField;
		
		private string obField;
		
		private string zusatz_obField;
		
		private System.DateTime ende_ausfallField;
		
		/// <remarks/>
		[System.Xml.Serialization.XmlElementAttribute(DataType="positiveInteger")]
		public string satznr
		{
			get
			{
				return this.satznrField;
			}
			set
			{
				this.satznrField = value;
			}
		}
		
		/// <remarks/>
		public string kundeninfo
		{
			get
			{
				return this.kundeninfoField;
			}
			set
			{
				this.kundeninfoField = value;
			}
		}
		
		/// <remarks/>
		public art_ob art_ob
		{
			get
			{
				return this.art_obField;
			}
			set
			{
				this.art_obField = value;
			}
		}
		
		/// <remarks/>
		public string ob
		{
			get
			{
				return this.obField;
			}
			set
			{
				this.obField = value;
			}
		}
		
		/// <remarks/>
		public string zusatz_ob
		{
			get
			{
				return this.zusatz_obField;
			}
			set
			{
				this.zusatz_obField = value;
			}
		}
		
		/// <remarks/>
		public System.DateTime ende_ausfall
		{
			get
			{
				return this.ende_ausfallField;
			}
			set
			{
				this.ende_ausfallField = value;
			}
		}
	}
	
	/// <remarks/>
	[System.SerializableAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="https://finanzonline.bmf.gv.at/rkdb")]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	public class wiederinbetriebnahme_kasse
	{
		
		private string satznrField;
		
		private string kundeninfoField;
		
		private string kassenidentifikationsnummerField;
		
		private System.DateTime ende_ausfallField;
		
		/// <remarks/>
		[System.Xml.Serialization.XmlElementAttribute(DataType="positiveInteger")]
		public string satznr
		{
			get
			{
				return this.satznrField;
			}
			set
			{
				this.satznrField = value;
			}
		}
		
		/// <remarks/>
		public string kundeninfo
		{
			get
			{
				return this.kundeninfoField;
			}
			set
			{
				this.kundeninfoField = value;
			}
		}
		
		/// <remarks/>
		public string kassenidentifikationsnummer
		{
			get
			{
				return this.kassenidentifikationsnummerField;
			}
			set
			{
				this.kassenidentifikationsnummerField = value;
			}
		}
		
		/// <remarks/>
		public System.DateTime ende_ausfall
		{
			get
			{
				return this.ende_ausfallField;
			}
			set
			{
				this.ende_ausfallField = value;
			}
		}
	}
	
	/// <remarks/>
	[System.SerializableAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="https://finanzonline.bmf.gv.at/rkdb")]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	public class wiederinbetriebnahme_se
	{
		
		private string satznrField;
		
		private string kundeninfoField;
		
		private zertifikatsseriennummer zertifikatsseriennummerField;
		
		private System.DateTime ende_ausfallField;
		
		/// <remarks/>
		[System.Xml.Serialization.XmlElementAttribute(DataType="positiveInteger")]
		public string satznr
		{
			get
			{
				return this.satznrField;
			}
			set
			{
				this.satznrField = value;
			}
		}
		
		/// <remarks/>
		public string kundeninfo
		{
			get
			{
				return this.kundeninfoField;
			}
			set
			{
				this.kundeninfoField = value;
			}
		}
		
		/// <remarks/>
		public zertifikatsseriennummer zertifikatsseriennummer
		{
			get
			{
				return this.zertifikatsseriennummerField;
			}
			set
			{
				this.zertifikatsseriennummerField = value;
			}
		}
		
		/// <remarks/>
		public System.DateTime ende_ausfall
		{
			get
			{
				return this.ende_ausfallField;
			}
			set
			{
				this.ende_ausfallField = value;
			}
		}
	}
	
	/// <remarks/>
	[System.SerializableAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="https://finanzonline.bmf.gv.at/rkdb")]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	public class status_ggs
	{
		
		private string fastnrField;
		
		private string paket_nrField;
		
		private System.DateTime ts_erstellungField;
		
		private string satznrField;
		
		private art_ob art_obField;
		
		private string obField;
		
		private string zusatz_obField;
		
		/// <remarks/>
		public string fastnr
		{
			get
			{
				return this.fastnrField;
			}
			set
			{
				this.fastnrField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlElementAttribute(DataType="positiveInteger")]
		public string paket_nr
		{
			get
			{
				return this.paket_nrField;
			}
			set
			{
				this.paket_nrField = value;
			}
		}
		
		/// <remarks/>
		public System.DateTime ts_erstellung
		{
			get
			{
				return this.ts_erstellungField;
			}
			set
			{
				this.ts_erstellungField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlElementAttribute(DataType="positiveInteger")]
		public string satznr
		{
			get
			{
				return this.satznrField;
			}
			set
			{
				this.satznrField = value;
			}
		}
		
		/// <remarks/>
		public art_ob art_ob
		{
			get
			{
				return this.art_obField;
			}
			set
			{
				this.art_obField = value;
			}
		}
		
		/// <remarks/>
		public string ob
		{
			get
			{
				return this.obField;
			}
			set
			{
				this.obField = value;
			}
		}
		
		/// <remarks/>
		public string zusatz_ob
		{
			get
			{
				return this.zusatz_obField;
			}
			set
			{
				this.zusatz_obField = value;
			}
		}
	}
	
	/// <remarks/>
	[System.SerializableAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="https://finanzonline.bmf.gv.at/rkdb")]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	public class status_kasse
	{
		
		private string fastnrField;
		
		private string paket_nrField;
		
		private System.DateTime ts_erstellungField;
		
		private string satznrField;
		
		private string kassenidentifikationsnummerField;
		
		/// <remarks/>
		public string fastnr
		{
			get
			{
				return this.fastnrField;
			}
			set
			{
				this.fastnrField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlElementAttribute(DataType="positiveInteger")]
		public string paket_nr
		{
			get
			{
				return this.paket_nrField;
			}
			set
			{
				this.paket_nrField = value;
			}
		}
		
		/// <remarks/>
		public System.DateTime ts_erstellung
		{
			get
			{
				return this.ts_erstellungField;
			}
			set
			{
				this.ts_erstellungField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlElementAttribute(DataType="positiveInteger")]
		public string satznr
		{
			get
			{
				return this.satznrField;
			}
			set
			{
				this.satznrField = value;
			}
		}
		
		/// <remarks/>
		public string kassenidentifikationsnummer
		{
			get
			{
				return this.kassenidentifikationsnummerField;
			}
			set
			{
				this.kassenidentifikationsnummerField = value;
			}
		}
	}
	
	/// <remarks/>
	[System.SerializableAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="https://finanzonline.bmf.gv.at/rkdb")]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	public class status_see
	{
		
		private string fastnrField;
		
		private string paket_nrField;
		
		private System.DateTime ts_erstellungField;
		
		private string satznrField;
		
		private zertifikatsseriennummer zertifikatsseriennummerField;
		
		/// <remarks/>
		public string fastnr
		{
			get
			{
				return this.fastnrField;
			}
			set
			{
				this.fastnrField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlElementAttribute(DataType="positiveInteger")]
		public string paket_nr
		{
			get
			{
				return this.paket_nrField;
			}
			set
			{
				this.paket_nrField = value;
			}
		}
		
		/// <remarks/>
		public System.DateTime ts_erstellung
		{
			get
			{
				return this.ts_erstellungField;
			}
			set
			{
				this.ts_erstellungField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlElementAttribute(DataType="positiveInteger")]
		public string satznr
		{
			get
			{
				return this.satznrField;
			}
			set
			{
				this.satznrField = value;
			}
		}
		
		/// <remarks/>
		public zertifikatsseriennummer zertifikatsseriennummer
		{
			get
			{
				return this.zertifikatsseriennummerField;
			}
			set
			{
				this.zertifikatsseriennummerField = value;
			}
		}
	}
	
	/// <remarks/>
	[System.SerializableAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="https://finanzonline.bmf.gv.at/rkdb")]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	public class rkdbResponse
	{
		
		private string fastnrField;
		
		private string paket_nrField;
		
		private art_uebermittlung art_uebermittlungField;
		
		private bool art_uebermittlungFieldSpecified;
		
		private System.DateTime ts_erstellungField;
		
		private string infoField;
		
		private result[] resultField;
		
		/// <remarks/>
		public string fastnr
		{
			get
			{
				return this.fastnrField;
			}
			set
			{
				this.fastnrField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlElementAttribute(DataType="positiveInteger")]
		public string paket_nr
		{
			get
			{
				return this.paket_nrField;
			}
			set
			{
				this.paket_nrField = value;
			}
		}
		
		/// <remarks/>
		public art_uebermittlung art_uebermittlung
		{
			get
			{
				return this.art_uebermittlungField;
			}
			set
			{
				this.art_uebermittlungField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool art_uebermittlungSpecified
		{
			get
			{
				return this.art_uebermittlungFieldSpecified;
			}
			set
			{
				this.art_uebermittlungFieldSpecified = value;
			}
		}
		
		/// <remarks/>
		public System.DateTime ts_erstellung
		{
			get
			{
				return this.ts_erstellungField;
			}
			set
			{
				this.ts_erstellungField = value;
			}
		}
		
		/// <remarks/>
		public string info
		{
			get
			{
				return this.infoField;
			}
			set
			{
				this.infoField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlElementAttribute("result")]
		public result[] result
		{
			get
			{
				return this.resultField;
			}
			set
			{
				this.resultField = value;
			}
		}
	}
	
	/// <remarks/>
	[System.SerializableAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="https://finanzonline.bmf.gv.at/rkdb")]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	public class result
	{
		
		private string satznrField;
		
		private string kundeninfoField;
		
		private rkdbMessage[] rkdbMessageField;
		
		private verificationResult[] verificationResultListField;
		
		private abfrage_ergebnis abfrage_ergebnisField;
		
		/// <remarks/>
		[System.Xml.Serialization.XmlElementAttribute(DataType="positiveInteger")]
		public string satznr
		{
			get
			{
				return this.satznrField;
			}
			set
			{
				this.satznrField = value;
			}
		}
		
		/// <remarks/>
		public string kundeninfo
		{
			get
			{
				return this.kundeninfoField;
			}
			set
			{
				this.kundeninfoField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlElementAttribute("rkdbMessage")]
		public rkdbMessage[] rkdbMessage
		{
			get
			{
				return this.rkdbMessageField;
			}
			set
			{
				this.rkdbMessageField = value;
			}
		}

		/// <remarks/>
		[System.Xml.Serialization.XmlArrayItemAttribute("verificationResult", IsNullable=false)]
		public verificationResult[] verificationResultList
		{
			get
			{
				return this.verificationResultListField;
			}
			set
			{
				this.verificationResultListField = value;
			}
		}
		
		/// <remarks/>
		public abfrage_ergebnis abfrage_ergebnis
		{
			get
			{
				return this.abfrage_ergebnisField;
			}
			set
			{
				this.abfrage_ergebnisField = value;
			}
		}
	}
	
	/// <remarks/>
	[System.SerializableAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="https://finanzonline.bmf.gv.at/rkdb")]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	public class rkdbMessage
	{
		
		private string rcField;
		
		private string msgField;
		
		/// <remarks/>
		public string rc
		{
			get
			{
				return this.rcField;
			}
			set
			{
				this.rcField = value;
			}
		}
		
		/// <remarks/>
		public string msg
		{
			get
			{
				return this.msgField;
			}
			set
			{
				this.msgField = value;
			}
		}
	}
	
	/// <remarks/>
	[System.SerializableAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="https://finanzonline.bmf.gv.at/rkdb")]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	public class verificationResult
	{
		
		private string verificationIdField;
		
		private string versionField;
		
		private string verificationNameField;
		
		private string verificationTextualDescriptionField;
		
		private verificationState verificationStateField;
		
		private string verificationResultDetailedMessageField;
		
		private input inputField;
		
		private output outputField;
		
		private System.DateTime verificationTimestampField;

		private verificationResult[] verificationResultListField;

		/// <remarks/>
		public string verificationId
		{
			get
			{
				return this.verificationIdField;
			}
			set
			{
				this.verificationIdField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlElementAttribute(DataType="integer")]
		public string version
		{
			get
			{
				return this.versionField;
			}
			set
			{
				this.versionField = value;
			}
		}
		
		/// <remarks/>
		public string verificationName
		{
			get
			{
				return this.verificationNameField;
			}
			set
			{
				this.verificationNameField = value;
			}
		}
		
		/// <remarks/>
		public string verificationTextualDescription
		{
			get
			{
				return this.verificationTextualDescriptionField;
			}
			set
			{
				this.verificationTextualDescriptionField = value;
			}
		}
		
		/// <remarks/>
		public verificationState verificationState
		{
			get
			{
				return this.verificationStateField;
			}
			set
			{
				this.verificationStateField = value;
			}
		}
		
		/// <remarks/>
		public string verificationResultDetailedMessage
		{
			get
			{
				return this.verificationResultDetailedMessageField;
			}
			set
			{
				this.verificationResultDetailedMessageField = value;
			}
		}
		
		/// <remarks/>
		public input input
		{
			get
			{
				return this.inputField;
			}
			set
			{
				this.inputField = value;
			}
		}
		
		/// <remarks/>
		public output output
		{
			get
			{
				return this.outputField;
			}
			set
			{
				this.outputField = value;
			}
		}
		
		/// <remarks/>
		public System.DateTime verificationTimestamp
		{
			get
			{
				return this.verificationTimestampField;
			}
			set
			{
				this.verificationTimestampField = value;
			}
		}

		/// <remarks/>
		[System.Xml.Serialization.XmlArrayItemAttribute("verificationResult", IsNullable=false)]
		public verificationResult[] verificationResultList
		{
			get
			{
				return this.verificationResultListField;
			}
			set
			{
				this.verificationResultListField = value;
			}
		}
	}
	
	/// <remarks/>
	[System.SerializableAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="https://finanzonline.bmf.gv.at/rkdb")]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	public class input
	{
		
		private System.Xml.XmlElement[] anyField;
		
		/// <remarks/>
		[System.Xml.Serialization.XmlAnyElementAttribute()]
		public System.Xml.XmlElement[] Any
		{
			get
			{
				return this.anyField;
			}
			set
			{
				this.anyField = value;
			}
		}
	}
	
	/// <remarks/>
	[System.SerializableAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="https://finanzonline.bmf.gv.at/rkdb")]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	public class output
	{
		
		private System.Xml.XmlElement[] anyField;
		
		/// <remarks/>
		[System.Xml.Serialization.XmlAnyElementAttribute()]
		public System.Xml.XmlElement[] Any
		{
			get
			{
				return this.anyField;
			}
			set
			{
				this.anyField = value;
			}
		}
	}
	
	/// <remarks/>
	[System.SerializableAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="https://finanzonline.bmf.gv.at/rkdb")]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	public class abfrage_ergebnis
	{
		
		private System.DateTime ts_registrierungField;
		
		private abfrage_ergebnisStatus statusField;
		
		private System.DateTime ts_statusField;
		
		/// <remarks/>
		[System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public System.DateTime ts_registrierung
		{
			get
			{
				return this.ts_registrierungField;
			}
			set
			{
				this.ts_registrierungField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public abfrage_ergebnisStatus status
		{
			get
			{
				return this.statusField;
			}
			set
			{
				this.statusField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public System.DateTime ts_status
		{
			get
			{
				return this.ts_statusField;
			}
			set
			{
				this.ts_statusField = value;
			}
		}
	}
}
