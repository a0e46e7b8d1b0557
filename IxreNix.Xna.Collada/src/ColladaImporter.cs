/*
 * Loads a COLLADA file and turns each of its geometries into an XNA mesh, returning the meshes as
 * children of one root node.
 */
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Graphics;
using IxreNix.Games.Collada;

namespace IxreNix.Xna.Collada {
    /// <summary>
    /// A content importer for collada files.
    /// </summary>
    public class ColladaImporter : ContentImporter<NodeContent> {
        /// <summary>
        /// Loads all geometries from a collada file into a node content.
        /// </summary>
        public override NodeContent Import(string filename, ContentImporterContext context) {
            // If the file has no geometries, this node is returned with no children.
            NodeContent node = new NodeContent();

            ColladaFile file = new ColladaFile();
            file.Load(filename);
            foreach (ColladaGeometry geometry in file.GetGeometries()) {
                MeshBuilder builder = MeshBuilder.StartMesh(geometry.Name);
                // Only the first three floats of each vertex are used, as its x, y and z position.
                foreach (float[] vertex in geometry.GetVertices()) {
                    builder.CreatePosition(vertex[0], vertex[1], vertex[2]);
                }
                // Each index refers to a position created above, counted in creation order, and
                // each three consecutive indices form one triangle.
                foreach (int vertexIndex in geometry.GetVertexIndices()) {
                    builder.AddTriangleVertex(vertexIndex);
                }
                MeshContent mesh = builder.FinishMesh();
                node.Children.Add(mesh);
            }

            return node;
        }
    }
}
