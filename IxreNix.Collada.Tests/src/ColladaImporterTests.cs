/*
 * Imports Plane.dae through ColladaImporter with a null pipeline context and checks the single
 * MeshContent added under the returned node.
 */
using System.Linq;
using IxreNix.Xna.Collada;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content.Pipeline.Graphics;
using Xunit;

namespace IxreNix.Collada.Tests
{
	/// <summary>
	/// The importer turns each geometry of a file into a mesh under one node.
	/// </summary>
	public class ColladaImporterTests
	{
		[Fact]
		public void ImportBuildsOneMeshPerGeometryWithPositionsAndTriangles()
		{
			var node = new ColladaImporter().Import("Plane.dae", null);

			var mesh = Assert.IsType<MeshContent>(Assert.Single(node.Children));
			Assert.Equal("Plane", mesh.Name);
			Assert.Equal(
				new[] { new Vector3(-1, -0.5f, 0), new Vector3(1, -0.5f, 0), new Vector3(1, 0.5f, 0), new Vector3(-1, 0.5f, 0) },
				mesh.Positions);
			var geometry = Assert.Single(mesh.Geometry);
			// Geometry indices point into the geometry's vertex channel, and PositionIndices maps
			// each vertex back to mesh.Positions. So the mapped list must equal the file's own
			// vertex indices.
			Assert.Equal(new[] { 0, 1, 2, 0, 2, 3 }, geometry.Indices.Select(i => geometry.Vertices.PositionIndices[i]));
		}
	}
}
