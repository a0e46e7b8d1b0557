/*
 * Reads one COLLADA scene node that instances a geometry, and each property queries the stored XML
 * again. GeometryId strips "#" from the instance_geometry url so it can be compared with a
 * geometry's id. Transformations wraps each rotate child as its own rotation object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.XPath;

namespace IxreNix.Games.Collada
{
	public class ColladaSceneNodeGeometry
	{
		private XmlDocument Document { get; set; }

		private XmlNamespaceManager NamespaceManager { get; set; }

		public string Id
		{
			get
			{
				var navigator = this.Document.CreateNavigator();
				return navigator
					.Select("/_:node/@id", this.NamespaceManager)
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
				return navigator
					.Select("/_:node/@name", this.NamespaceManager)
					.OfType<XPathNavigator>()
					.Single()
					.Value;
			}
		}

		public string GeometryId
		{
			get
			{
				var navigator = this.Document.CreateNavigator();
				// Single makes this throw for a node with no instance_geometry or with more than
				// one.
				return navigator
					.Select("/_:node/_:instance_geometry/@url", this.NamespaceManager)
					.OfType<XPathNavigator>()
					.Single()
					.Value
					.Replace("#", string.Empty);
			}
		}

		public IEnumerable<ColladaSceneNodeRotate> Transformations
		{
			get
			{
				var navigator = this.Document.CreateNavigator();
				// The rotate elements are parsed only when enumerated, again on each enumeration,
				// and in document order.
				return navigator.Select("/_:node/_:rotate", this.NamespaceManager)
					.OfType<XPathNavigator>()
					.Select(n => new ColladaSceneNodeRotate(n.OuterXml));
			}
		}

		public ColladaSceneNodeGeometry(string xml)
		{
			this.Document = new XmlDocument();
			this.Document.XmlResolver = null;
			this.Document.LoadXml(xml);

			this.NamespaceManager = new XmlNamespaceManager(this.Document.NameTable);
			this.NamespaceManager.AddNamespace("_", "http://www.collada.org/2005/11/COLLADASchema");
		}
	}
}
