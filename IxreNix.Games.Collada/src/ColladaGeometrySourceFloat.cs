/*
 * Wraps one COLLADA source element. Id and Name are read from its attributes on each access, while
 * the constructor takes the single float_array child and parses it once into Array.
 */
using System;
using System.Linq;
using System.Xml;
using System.Xml.XPath;

namespace IxreNix.Games.Collada
{
	public class ColladaGeometrySourceFloat
	{
		private XmlDocument Document { get; set; }

		private XmlNamespaceManager NamespaceManager { get; set; }

		public string Id
		{
			get
			{
				var navigator = this.Document.CreateNavigator();
				return navigator.Select("/_:source/@id", this.NamespaceManager)
					.OfType<XPathNavigator>()
					.Single()
					.Value;
			}
		}
		
		public string Name
		{
			get
			{
				var navigator = this.Document.CreateNavigator();
				return navigator.Select("/_:source/@name", this.NamespaceManager)
					.OfType<XPathNavigator>()
					.Single()
					.Value;
			}
		}

		public ColladaFloatArray Array { get; set; }

		public ColladaGeometrySourceFloat(string xml)
		{
			this.Document = new XmlDocument();
			this.Document.XmlResolver = null;
			this.Document.LoadXml(xml);

			this.NamespaceManager = new XmlNamespaceManager(this.Document.NameTable);
			this.NamespaceManager.AddNamespace("_", "http://www.collada.org/2005/11/COLLADASchema");

			var arrayXml = Document.CreateNavigator()
				.Select("/_:source/_:float_array", this.NamespaceManager)
				.OfType<XPathNavigator>()
				.Single()
				.OuterXml;
			// The float_array markup is loaded as its own document, so its queries start at the
			// float_array root. A source without exactly one float_array child throws at Single
			// above.
			this.Array = new ColladaFloatArray(arrayXml);
		}
	}
}
