/*
 * Checks ColladaFile against the Plane.dae sample, which holds one scene with a rotated node and a
 * two-triangle plane, and checks the triangle, geometry and rotate parsers against inline XML.
 * xUnit builds a new class instance for each test, so the constructor loads the sample afresh
 * every time and tests share no parsed state. The culture test restores the thread culture in a
 * finally block, so a failed assertion there leaves the other tests unaffected.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using IxreNix.Games.Collada;
using Xunit;

namespace IxreNix.Collada.Tests
{
	/// <summary>
	/// Reading scenes, nodes and geometries through ColladaFile, and the parsing rules that they rest on.
	/// </summary>
	public class ColladaFileTests
	{
		/// <summary>
		/// Goes only on each snippet's root element, because by XML rules its children inherit this
		/// default namespace.
		/// </summary>
		private const string Namespace = "xmlns=\"http://www.collada.org/2005/11/COLLADASchema\"";

		private ColladaFile File { get; set; }

		public ColladaFileTests()
		{
			this.File = new ColladaFile();
			this.File.Load("Plane.dae");
		}

		[Fact]
		public void ListsInstantiatedSceneIdsAndVisualScenes()
		{
			Assert.Equal(new[] { "Scene" }, this.File.GetSceneIds());
			var scene = Assert.Single(this.File.GetScenes());
			Assert.Equal("Scene", scene.Id);
			Assert.Equal("Scene", scene.Name);
		}

		[Fact]
		public void ReadsGeometryNodesAndTheirRotations()
		{
			var node = Assert.Single(this.File.GetScenes().Single().GetGeometryNodes());
			Assert.Equal("Plane", node.Id);
			Assert.Equal("Plane", node.Name);
			Assert.Equal("Plane-mesh", node.GeometryId);
			var rotate = Assert.Single(node.Transformations);
			Assert.Equal("rotationZ", rotate.Id);
			Assert.Equal(new[] { 0f, 0f, 1f, 90f }, new[] { rotate.X, rotate.Y, rotate.Z, rotate.Angle });
		}

		[Fact]
		public void ReadsAGeometryWithItsTrianglesVerticesAndSources()
		{
			var geometry = Assert.Single(this.File.GetGeometries());
			Assert.Equal("Plane-mesh", geometry.Id);
			Assert.Equal("Plane", geometry.Name);
			// Four corners of three floats each, flattened into one list: (-1,-0.5), (1,-0.5),
			// (1,0.5) and (-1,0.5), all at z 0. The indices 0,1,2 and 0,2,3 split this rectangle
			// into two triangles.
			Assert.Equal(new[] { -1f, -0.5f, 0f, 1f, -0.5f, 0f, 1f, 0.5f, 0f, -1f, 0.5f, 0f }, geometry.GetVertices().SelectMany(v => v));
			Assert.Equal(new[] { 0, 1, 2, 0, 2, 3 }, geometry.GetVertexIndices());

			var triangle = geometry.Triangle;
			Assert.Equal("Material", triangle.Material);
			Assert.Equal(new[] { "VERTEX", "NORMAL" }, triangle.Inputs.Select(i => i.Semantic));
			Assert.Equal(new[] { "Plane-mesh-vertices", "Plane-mesh-normals" }, triangle.Inputs.Select(i => i.Source));
			// All six corners use normal 0, the single (0, 0, 1) vector held in the three-float
			// normals array.
			Assert.Equal(new[] { 0, 0, 0, 0, 0, 0 }, triangle.Inputs[1].Indices);

			var vertices = geometry.Vertices;
			Assert.Equal("Plane-mesh-vertices", vertices.Id);
			var input = Assert.Single(vertices.Inputs);
			Assert.Equal("POSITION", input.Semantic);
			Assert.Equal("Plane-mesh-positions", input.Source);

			var normals = geometry.Sources.Last();
			Assert.Equal(new[] { "Plane-mesh-positions", "Plane-mesh-normals" }, geometry.Sources.Select(s => s.Id));
			Assert.Equal("normals", normals.Name);
			Assert.Equal("Plane-mesh-normals-array", normals.Array.Id);
			Assert.Equal(3, normals.Array.Count);
			Assert.Equal(new[] { 0f, 0f, 1f }, normals.Array.Array);
		}

		[Fact]
		public void ParsePrimitiveHandsOutIndicesByOffsetAndThrowsOnAPartialPass()
		{
			var xml = "<triangles " + Namespace + " material=\"m\" count=\"1\">"
				+ "<input semantic=\"NORMAL\" source=\"#n\" offset=\"1\"/><input semantic=\"VERTEX\" source=\"#v\" offset=\"0\"/></triangles>";
			var triangle = new ColladaGeometryTriangle(xml);
			// Two distinct offsets give a stride of two, so offset 0 takes 0 and 2 and offset 1
			// takes 1 and 3. Inputs ends up ordered by offset, which puts VERTEX first even though
			// it is declared second.
			triangle.ParsePrimitive(new Queue<int>(new[] { 0, 1, 2, 3 }));
			Assert.Equal("VERTEX", triangle.Inputs[0].Semantic);
			Assert.Equal(new[] { 0, 2 }, triangle.Inputs[0].Indices);
			Assert.Equal(new[] { 1, 3 }, triangle.Inputs[1].Indices);

			// Three values are not a whole number of passes of two, so parsing must throw.
			Assert.Throws<InvalidOperationException>(() => new ColladaGeometryTriangle(xml).ParsePrimitive(new Queue<int>(new[] { 0, 1, 2 })));

			var shared = new ColladaGeometryTriangle("<triangles " + Namespace + " material=\"m\" count=\"1\"><input semantic=\"VERTEX\" source=\"#v\" offset=\"0\"/>"
				+ "<input semantic=\"NORMAL\" source=\"#n\" offset=\"0\"/><input semantic=\"TEXCOORD\" source=\"#t\" offset=\"1\"/></triangles>");
			// VERTEX and NORMAL share offset 0, so both receive 0 and 1. The TEXCOORD slot at
			// offset 1 consumes the 9s.
			shared.ParsePrimitive(new Queue<int>(new[] { 0, 9, 1, 9 }));
			Assert.Equal(new[] { 0, 1 }, shared.Inputs[0].Indices);
			Assert.Equal(new[] { 0, 1 }, shared.Inputs[1].Indices);

			var unknown = new ColladaGeometryTriangle("<triangles " + Namespace + " material=\"m\" count=\"1\"><input semantic=\"TEXCOORD\" source=\"#t\" offset=\"0\"/></triangles>");
			// With only a TEXCOORD input, the test asserts just that parsing finishes. Running it
			// on a task turns a hang into a failed ten-second wait.
			Assert.True(Task.Run(() => unknown.ParsePrimitive(new Queue<int>(new[] { 0, 1 }))).Wait(TimeSpan.FromSeconds(10)));
		}

		[Fact]
		public void ReadsNumbersSplitByAnyWhiteSpaceUnderACommaDecimalCulture()
		{
			var culture = CultureInfo.CurrentCulture;
			// de-DE writes decimals with a comma, so -0.5 must parse the same whatever the current
			// culture is.
			CultureInfo.CurrentCulture = new CultureInfo("de-DE");
			try
			{
				// Both the float array and the p element mix double spaces, newlines and a tab,
				// with padding at both ends.
				var geometry = new ColladaGeometry("<geometry " + Namespace + " id=\"g\" name=\"g\"><mesh>"
					+ "<source id=\"p\" name=\"p\"><float_array id=\"a\" count=\"6\"> -1 -0.5  0\n1\t0.5 0 </float_array></source>"
					+ "<vertices id=\"v\"><input semantic=\"POSITION\" source=\"#p\"/></vertices>"
					+ "<triangles material=\"m\" count=\"1\"><input semantic=\"VERTEX\" source=\"#v\" offset=\"0\"/>"
					+ "<p> 0  1\n1 </p></triangles></mesh></geometry>");
				Assert.Equal(new[] { -1f, -0.5f, 0f, 1f, 0.5f, 0f }, geometry.GetVertices().SelectMany(v => v));
				// With one input at offset 0, each value of p is a vertex index, so 0, 1, 1 come
				// through unchanged.
				Assert.Equal(new[] { 0, 1, 1 }, geometry.GetVertexIndices());

				var rotate = new ColladaSceneNodeRotate("<rotate " + Namespace + " sid=\"r\">0  0\n1 0.5 </rotate>");
				Assert.Equal(new[] { 0f, 0f, 1f, 0.5f }, new[] { rotate.X, rotate.Y, rotate.Z, rotate.Angle });
			}
			finally
			{
				CultureInfo.CurrentCulture = culture;
			}
		}
	}
}
