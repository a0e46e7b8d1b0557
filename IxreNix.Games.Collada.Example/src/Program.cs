/*
 * Loads one COLLADA file and dumps what it holds. It prints the scene ids and each visual scene
 * with its geometry nodes and their rotations. Then, for each geometry, it prints the triangle
 * inputs, vertex inputs, float sources, flattened positions and vertex indices. It writes a usage
 * line and returns 1 unless it gets exactly one argument, and returns 0 after printing.
 */
using System;
using System.Linq;

namespace IxreNix.Games.Collada.Example
{
	/// <summary>
	/// Prints the scenes and geometries that the library reads from a COLLADA file.
	/// </summary>
	public static class Program
	{
		/// <summary>
		/// Loads the .dae file named by the first argument and prints what it holds.
		/// </summary>
		public static int Main(string[] args)
		{
			if (args.Length != 1)
			{
				Console.Error.WriteLine("usage: IxreNix.Games.Collada.Example FILE.dae");
				return 1;
			}

			var file = new ColladaFile();
			file.Load(args[0]);

			Console.WriteLine("scene ids: {0}", string.Join(", ", file.GetSceneIds()));
			foreach (var scene in file.GetScenes())
			{
				Console.WriteLine("visual scene: id {0}, name {1}", scene.Id, scene.Name);
				foreach (var node in scene.GetGeometryNodes())
				{
					Console.WriteLine("  node: id {0}, name {1}, geometry {2}", node.Id, node.Name, node.GeometryId);
					foreach (var rotate in node.Transformations)
					{
						Console.WriteLine("    rotate {0}: axis {1} {2} {3}, angle {4}", rotate.Id, rotate.X, rotate.Y, rotate.Z, rotate.Angle);
					}
				}
			}

			foreach (var geometry in file.GetGeometries())
			{
				Console.WriteLine("geometry: id {0}, name {1}", geometry.Id, geometry.Name);
				var triangle = geometry.Triangle;
				Console.WriteLine("  triangles: material {0}", triangle.Material);
				foreach (var input in triangle.Inputs)
				{
					// These are the indices this input received from the triangles' index list, so
					// inputs that share an offset print identical lists.
					Console.WriteLine("    input {0}, source {1}, indices {2}", input.Semantic, input.Source, string.Join(" ", input.Indices));
				}
				var vertices = geometry.Vertices;
				Console.WriteLine("  vertices: id {0}", vertices.Id);
				foreach (var input in vertices.Inputs)
				{
					Console.WriteLine("    input {0}, source {1}", input.Semantic, input.Source);
				}
				foreach (var source in geometry.Sources)
				{
					Console.WriteLine("  source: id {0}, name {1}", source.Id, source.Name);
					Console.WriteLine("    float array {0}, count {1}: {2}", source.Array.Id, source.Array.Count, string.Join(" ", source.Array.Array));
				}
				// Each vertex prints as its floats joined by spaces, with vertices separated by
				// commas, for example "-1 -0.5 0, 1 -0.5 0" for Plane.dae. The floats are
				// formatted with the current culture's decimal separator.
				Console.WriteLine("  positions: {0}", string.Join(", ", geometry.GetVertices().Select(v => string.Join(" ", v))));
				Console.WriteLine("  vertex indices: {0}", string.Join(" ", geometry.GetVertexIndices()));
			}

			return 0;
		}
	}
}
