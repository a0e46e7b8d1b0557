/*
 * Reads one COLLADA geometry element and turns its mesh into vertex positions and triangle
 * indices. Every property queries the loaded XML again when read, so Triangle, Vertices and
 * Sources build new objects on each access. GetVertices follows the single input of the vertices
 * element to the source it names and cuts that source's floats into triples. GetVertexIndices
 * returns the indices held by the triangles input whose semantic is VERTEX.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.XPath;

namespace IxreNix.Games.Collada
{
	public class ColladaGeometry
	{
		private XmlDocument Document { get; set; }

		private XmlNamespaceManager NamespaceManager { get; set; }

		public string Id
		{
			get
			{
				var navigator = this.Document.CreateNavigator();
				return navigator.Select("/_:geometry/@id", this.NamespaceManager)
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
				return navigator.Select("/_:geometry/@name", this.NamespaceManager)
					.OfType<XPathNavigator>()
					.Single()
					.Value;
			}
		}

		public ColladaGeometryTriangle Triangle
		{
			get
			{
				var navigator = this.Document.CreateNavigator();
				var totalTriangles = navigator.Select("/_:geometry/_:mesh/_:triangles/@count", this.NamespaceManager)
					.OfType<XPathNavigator>()
					.Single()
					.ValueAsInt;
				// Single requires exactly one triangles element with exactly one p; the index text
				// is split on any XML white space.
				var indices = navigator
					.Select("/_:geometry/_:mesh/_:triangles/_:p", this.NamespaceManager)
					.OfType<XPathNavigator>()
					.Single()
					.Value
					.Split(new char[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries)
					.Select(s => int.Parse(s));
				// The indices, such as "0 1 2 2 3 0", are queued in document order and handed to
				// ParsePrimitive on the new triangle object.
				var prim = new Queue<int>(indices);
				var triangleXml = navigator.Select("/_:geometry/_:mesh/_:triangles", this.NamespaceManager)
					.OfType<XPathNavigator>()
					.Select(n => n.OuterXml)
					.ToArray();
				// If there were several triangles elements, the Single on the count attribute
				// would already have thrown, so the join sees only one element.
				var result = new ColladaGeometryTriangle(string.Join(Environment.NewLine, triangleXml));
				result.ParsePrimitive(prim);
				return result;
			}
		}

		public ColladaGeometryVertices Vertices
		{
			get
			{
				var navigator = this.Document.CreateNavigator();
				return new ColladaGeometryVertices(
						navigator
						.Select("/_:geometry/_:mesh/_:vertices", this.NamespaceManager)
						.OfType<XPathNavigator>()
						.Single()
						.OuterXml
					);
			}
		}

		public IEnumerable<ColladaGeometrySourceFloat> Sources
		{
			get
			{
				var navigator = this.Document.CreateNavigator();
				return navigator.Select("/_:geometry/_:mesh/_:source", this.NamespaceManager)
					.OfType<XPathNavigator>()
					.Select(n => new ColladaGeometrySourceFloat(n.OuterXml));
			}
		}

		public ColladaGeometry(string xml)
		{
			this.Document = new XmlDocument();
			this.Document.XmlResolver = null;
			this.Document.LoadXml(xml);

			this.NamespaceManager = new XmlNamespaceManager(this.Document.NameTable);
			this.NamespaceManager.AddNamespace("_", "http://www.collada.org/2005/11/COLLADASchema");
		}

		public IEnumerable<float[]> GetVertices()
		{
			var vertexInput = this.Triangle.Inputs.Where(i => i.Semantic == "VERTEX").Single();
			var verticesInput = this.Vertices.Inputs.Single();
			// The input's source attribute has its "#" removed, so it can match a source id such
			// as "mesh-positions".
			var source = this.Sources.Where(s => s.Id == verticesInput.Source).Single();

			// Count is the count attribute of the float_array. For Count 9 the loop runs for
			// vertices 0 to 2, and vertex 1 takes elements 3, 4 and 5. Any remainder from the
			// integer division is dropped, and a Count above the real length makes First throw.
			foreach (var vertexIndex in Enumerable.Range(0, source.Array.Count / 3))
			{
				var x = source.Array.Array.Skip(vertexIndex * 3).First();
				var y = source.Array.Array.Skip(vertexIndex * 3 + 1).First();
				var z = source.Array.Array.Skip(vertexIndex * 3 + 2).First();
				yield return new float[] { x, y, z };
			}
		}

		/// <summary>
		/// The method runs lazily, so Triangle is built and parsed only when the result is first
		/// enumerated.
		/// </summary>
		public IEnumerable<int> GetVertexIndices()
		{
			var vertexInput = this.Triangle.Inputs.Where(i => i.Semantic == "VERTEX").Single();
			foreach (var index in vertexInput.Indices)
				yield return index;
		}
	}
}
