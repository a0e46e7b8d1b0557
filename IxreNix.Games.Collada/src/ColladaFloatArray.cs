/*
 * Wraps one COLLADA float_array element. The constructor loads the given XML, binds the prefix "_"
 * to the COLLADA namespace for every query, and parses the element text into floats once. Id and
 * Count are read again from the attributes on each access.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using System.Xml.XPath;

namespace IxreNix.Games.Collada
{
	public class ColladaFloatArray
	{
		private XmlDocument Document { get; set; }

		private XmlNamespaceManager NamespaceManager { get; set; }

		public string Id
		{
			get
			{
				var navigator = this.Document.CreateNavigator();
				return navigator
					.Select("/_:float_array/@id", this.NamespaceManager)
					.OfType<XPathNavigator>()
					.Single()
					.Value;
			}
		}

		public int Count 
		{
			get
			{
				var navigator = this.Document.CreateNavigator();
				// Count is the count attribute as written, not the length of Array, and Single
				// throws when the attribute is missing.
				return int.Parse(navigator
					.Select("/_:float_array/@count", this.NamespaceManager)
					.OfType<XPathNavigator>()
					.Single()
					.Value);
			}
		}

		public IEnumerable<float> Array { get; set; }

		public ColladaFloatArray(string xml)
		{
			this.Document = new XmlDocument();
			// With no resolver, external entities and DTD references are not fetched while
			// loading.
			this.Document.XmlResolver = null;
			this.Document.LoadXml(xml);

			this.NamespaceManager = new XmlNamespaceManager(this.Document.NameTable);
			this.NamespaceManager.AddNamespace("_", "http://www.collada.org/2005/11/COLLADASchema");

			var navigator = this.Document.CreateNavigator();
			// The element text is split on any XML white space and read with the invariant culture,
			// as COLLADA writes its numbers.
			this.Array = navigator
				.Select("/_:float_array", this.NamespaceManager)
				.OfType<XPathNavigator>()
				.SelectMany(n => n.InnerXml.Split(new char[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
				.Select(s => float.Parse(s, CultureInfo.InvariantCulture))
				.ToArray();
		}
	}
}
