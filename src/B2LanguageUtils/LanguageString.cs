/*
 * A named localized string. Its text lives in valueText, which the serializer ignores, and the
 * value property exposes that text to XML serialization as a CDATA section.
 */
using System.Xml;
using System.Xml.Serialization;

namespace B2LanguageUtils
{
	public class LanguageString
	{
		public string name;
		[XmlIgnore]
		public string valueText;
		
		public LanguageString()
		{
		}
		
		public LanguageString(string pName, string pValue)
		{
			name = pName;
			valueText = pValue;
		}
		
		public XmlCDataSection value
		{
			get
			{
				// Each get builds a fresh XmlDocument only to create the CDATA node; set keeps
				// just the node's text.
				XmlDocument d = new XmlDocument();
				return d.CreateCDataSection(valueText);
			}
			
			set
			{
				valueText = value.Value;
			}
		}
	}
}
