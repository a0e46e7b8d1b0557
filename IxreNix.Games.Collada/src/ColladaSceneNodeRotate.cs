using System;
using System.Globalization;
using System.Linq;
using System.Xml;
using System.Xml.XPath;

namespace IxreNix.Games.Collada
{
	/// <summary>
	/// Reads one rotate element holding four space-separated numbers: axis X, Y, Z and then the
	/// angle.
	/// </summary>
	public class ColladaSceneNodeRotate
	{
		private XmlDocument Document { get; set; }

		private XmlNamespaceManager NamespaceManager { get; set; }

		public string Id
		{
			get
			{
				var navigator = this.Document.CreateNavigator();
				return navigator.Select("/_:rotate/@sid", this.NamespaceManager)
					.OfType<XPathNavigator>()
					.Single()
					.Value;
			}
		}
		
		public float X { get; set; }
		public float Y { get; set; }
		public float Z { get; set; }
		public float Angle { get; set; }

		public ColladaSceneNodeRotate(string xml)
		{
			this.Document = new XmlDocument();
			this.Document.XmlResolver = null;
			this.Document.LoadXml(xml);

			this.NamespaceManager = new XmlNamespaceManager(this.Document.NameTable);
			this.NamespaceManager.AddNamespace("_", "http://www.collada.org/2005/11/COLLADASchema");

			// The text is split on any XML white space; fewer than four values make First throw.
			var data = this.Document.LastChild.InnerText.Split(new char[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
			// COLLADA writes its numbers the same in every culture, so they are read invariantly.
			var values = data.Select(s => float.Parse(s, CultureInfo.InvariantCulture));
			this.X = values.Skip(0).First();
			this.Y = values.Skip(1).First();
			this.Z = values.Skip(2).First();
			this.Angle = values.Skip(3).First();
		}
	}
}
