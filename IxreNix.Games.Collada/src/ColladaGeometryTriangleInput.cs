/*
 * Represents one input of a COLLADA triangles element. Semantic, Source and Offset are read from
 * the input's attributes on each access. Indices starts empty and grows only through Add, in the
 * order the calls arrive.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.XPath;

namespace IxreNix.Games.Collada
{
	public class ColladaGeometryTriangleInput
	{
		private XmlDocument Document { get; set; }

		private XmlNamespaceManager NamespaceManager { get; set; }

		public IList<int> Indices { get; set; }

		public string Semantic
		{
			get
			{
				var navigator = this.Document.CreateNavigator();
				return navigator
					.Select("/_:input/@semantic", this.NamespaceManager)
					.OfType<XPathNavigator>()
					.Single()
					.Value;
			}
		}

		public string Source { 
			get
			{
				var navigator = this.Document.CreateNavigator();
				return navigator
					.Select("/_:input/@source", this.NamespaceManager)
					.OfType<XPathNavigator>()
					.Single()
					.Value
					.Replace("#", string.Empty);
			}
		}

		/// <summary>
		/// The position of this input's index within each vertex's group of indices in the p element.
		/// </summary>
		public int Offset
		{
			get
			{
				var navigator = this.Document.CreateNavigator();
				return navigator
					.Select("/_:input/@offset", this.NamespaceManager)
					.OfType<XPathNavigator>()
					.Single()
					.ValueAsInt;
			}
		}

		public ColladaGeometryTriangleInput(string xml)
		{
			this.Indices = new List<int>();

			this.Document = new XmlDocument();
			this.Document.XmlResolver = null;
			this.Document.LoadXml(xml);

			this.NamespaceManager = new XmlNamespaceManager(this.Document.NameTable);
			this.NamespaceManager.AddNamespace("_", "http://www.collada.org/2005/11/COLLADASchema");
		}

		/// <summary>
		/// Appends without checks, so duplicate or negative indices are kept as given.
		/// </summary>
		public void Add(int p)
		{
			this.Indices.Add(p);
		}
	}
}
