/*
 * Defines the XML shapes of an rkdb message for System.Xml.Serialization: the root rkdb holds
 * fastnr, paket_nr, the creation time ts_erstellung and an Items array of mixed objects. When
 * writing, each item goes under the element name that its runtime type maps to in the XmlElement
 * attributes. When reading, the element name decides which type is created, so Items can only hold
 * the ten listed types. The enums give the allowed text values of their schema types.
 * rkdbCompletedEventArgs passes the outcome of an asynchronous rkdb call to a
 * rkdbCompletedEventHandler, and Result gives the response.
 */
namespace Briradex.DynamicRetail.Signature.at.gv.bmf.finanzonline
{
	using System.Xml.Serialization;
	
	
	/// <remarks/>
	[System.SerializableAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="https://finanzonline.bmf.gv.at/rkdb")]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	public class rkdb
	{
		
		/// <remarks/>
		public string fastnr { get; set; }
		
		/// <remarks/>
		[System.Xml.Serialization.XmlElementAttribute(DataType="positiveInteger")]
		public string paket_nr { get; set; }
		
		/// <remarks/>
		public System.DateTime ts_erstellung { get; set; }
		
		/// <remarks/>
		[System.Xml.Serialization.XmlElementAttribute("ausfall_ggs", typeof(ausfall_ggs))]
		[System.Xml.Serialization.XmlElementAttribute("ausfall_kasse", typeof(ausfall_kasse))]
		[System.Xml.Serialization.XmlElementAttribute("ausfall_se", typeof(ausfall_se))]
		[System.Xml.Serialization.XmlElementAttribute("belegpruefung", typeof(belegpruefung))]
		[System.Xml.Serialization.XmlElementAttribute("registrierung_ggs", typeof(registrierung_ggs))]
		[System.Xml.Serialization.XmlElementAttribute("registrierung_kasse", typeof(registrierung_kasse))]
		[System.Xml.Serialization.XmlElementAttribute("registrierung_se", typeof(registrierung_se))]
		[System.Xml.Serialization.XmlElementAttribute("wiederinbetriebnahme_ggs", typeof(wiederinbetriebnahme_ggs))]
		[System.Xml.Serialization.XmlElementAttribute("wiederinbetriebnahme_kasse", typeof(wiederinbetriebnahme_kasse))]
		[System.Xml.Serialization.XmlElementAttribute("wiederinbetriebnahme_se", typeof(wiederinbetriebnahme_se))]
		public object[] Items { get; set; }
	}
	
	/// <remarks/>
	[System.SerializableAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="https://finanzonline.bmf.gv.at/rkdb")]
	public enum art_uebermittlung
	{
		/// <remarks/>
		test,
		/// <remarks/>
		produktion,
	}
	
	/// <remarks/>
	[System.SerializableAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="https://finanzonline.bmf.gv.at/rkdb")]
	public enum art_se
	{
		/// <remarks/>
		SIGNATURKARTE,
		/// <remarks/>
		HSM,
		/// <remarks/>
		ONLINESIGNATURDIENST,
	}
	
	/// <remarks/>
	[System.SerializableAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="https://finanzonline.bmf.gv.at/rkdb")]
	public enum art_se_ggs
	{
		/// <remarks/>
		HSM,
		/// <remarks/>
		ONLINESIGNATURDIENST,
	}
	
	/// <remarks/>
	[System.SerializableAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="https://finanzonline.bmf.gv.at/rkdb")]
	public enum art_ob
	{
		/// <remarks/>
		UID,
		/// <remarks/>
		GLN,
		/// <remarks/>
		STEUERNUMMER,
	}
	
	/// <remarks/>
	[System.SerializableAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="https://finanzonline.bmf.gv.at/rkdb", IncludeInSchema=false)]
	public enum ItemChoiceType
	{
		/// <remarks/>
		public_key,
		/// <remarks/>
		zertifikat,
	}
	
	/// <remarks/>
	[System.SerializableAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="https://finanzonline.bmf.gv.at/rkdb")]
	public enum verificationState
	{
		/// <remarks/>
		PASS,
		/// <remarks/>
		FAIL,
	}
	
	/// <remarks/>
	[System.SerializableAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="https://finanzonline.bmf.gv.at/rkdb")]
	public enum abfrage_ergebnisStatus
	{
		/// <remarks/>
		REGISTRIERT,
		/// <remarks/>
		IN_BETRIEB,
		/// <remarks/>
		AUSGEFALLEN,
		/// <remarks/>
		AUSSER_BETRIEB,
	}
	
	/// <remarks/>
	public delegate void rkdbCompletedEventHandler(object sender, rkdbCompletedEventArgs e);
	
	/// <remarks/>
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	public class rkdbCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
	{
		
		/// <summary>
		/// Return values of the finished call; Result reads index 0 as the rkdbResponse.
		/// </summary>
		private object[] results;
		
		/// <summary>
		/// Internal, so only this assembly builds these args; exception, cancelled and userState go
		/// to AsyncCompletedEventArgs, where Result checks them before touching results.
		/// </summary>
		internal rkdbCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
				base(exception, cancelled, userState)
		{
			this.results = results;
		}
		
		/// <remarks/>
		public rkdbResponse Result
		{
			get
			{
				// Throws when the call failed, wrapping the error in TargetInvocationException, or
				// when it was cancelled, throwing InvalidOperationException. This way no result is
				// read from a call that did not finish.
				this.RaiseExceptionIfNecessary();
				// A cast, not a conversion: a different type in slot 0 throws
				// InvalidCastException.
				return ((rkdbResponse)(this.results[0]));
			}
		}
	}
}
