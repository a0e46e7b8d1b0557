/*
 * Reads a COLLADA document through XPath, using wrapper objects that each own one element.
 * ColladaFile loads the file once; its methods find visual scenes, geometries and scene ids, and
 * pass each element's OuterXml to a wrapper constructor. Each wrapper constructor re-parses that
 * text into its own XmlDocument, so a wrapper's queries start at its own element. Most properties
 * run their query again on every read and use Single, which throws when the attribute is absent or
 * repeated. ColladaGeometryTriangle keeps its VERTEX and NORMAL inputs, and ParsePrimitive splits
 * a flat index list among them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.XPath;

namespace IxreNix.Games.Collada
{
    /// <summary>
    /// Holds one triangles element, parsed on its own, so every query here is rooted at
    /// /_:triangles.
    /// </summary>
    public class ColladaGeometryTriangle
    {
        XmlDocument Document
        {
            get;
            set;
        }

        XmlNamespaceManager NamespaceManager
        {
            get;
            set;
        }

        public IList<ColladaGeometryTriangleInput> Inputs
        {
            get;
            set;
        }

        public String Material
        {
            get
            {
                // Throws when the triangles element has no material attribute.
                XPathNavigator nav = Document.CreateNavigator();
                return
                    nav.Select("/_:triangles/@material", NamespaceManager)
                    .OfType<XPathNavigator>()
                    .Single()
                    .Value;
            }
        }

        /// <summary>
        /// SingleOrDefault throws if two inputs carry the same VERTEX or NORMAL semantic. Inputs
        /// with other semantics are not kept in Inputs, but ParsePrimitive still counts their
        /// offsets in the stride.
        /// </summary>
        public ColladaGeometryTriangle(String xml)
        {
            Inputs = new List<ColladaGeometryTriangleInput>();

            Document = new XmlDocument();
            Document.LoadXml(xml);

            NamespaceManager = new XmlNamespaceManager(Document.NameTable);
            // XPath 1.0 has no default namespace, so every element name in the queries needs this
            // "_" prefix to match COLLADA elements; an unprefixed name would match only elements
            // in no namespace.
            NamespaceManager.AddNamespace("_", "http://www.collada.org/2005/11/COLLADASchema");

            XPathNavigator nav = Document.CreateNavigator();

            XPathNavigator VertexInput = nav.Select("/_:triangles/_:input[@semantic=\"VERTEX\"]", NamespaceManager)
                    .OfType<XPathNavigator>()
                    .SingleOrDefault();

            XPathNavigator NormalInput = nav.Select("/_:triangles/_:input[@semantic=\"NORMAL\"]", NamespaceManager)
                    .OfType<XPathNavigator>()
                    .SingleOrDefault();

            // VERTEX is added before NORMAL, so it comes first in Inputs whatever the order of the
            // elements; ParsePrimitive hands out indices by each input's offset.
            if (VertexInput != null)
            {
                this.Inputs.Add(new ColladaGeometryTriangleInput(VertexInput.OuterXml));
            }

            if (NormalInput != null)
            {
                this.Inputs.Add(new ColladaGeometryTriangleInput(NormalInput.OuterXml));
            }
        }

        public void ParsePrimitive(Queue<int> p)
        {
            // Each vertex takes one index for each offset used by any input of the triangles,
            // TEXCOORD and the like included; with no input one index is taken, so the loop ends.
            XPathNavigator nav = Document.CreateNavigator();
            // The stride is the largest offset plus one, so offsets 0, 1 and 0 give a stride of 2.
            // Inputs without an offset attribute add nothing to it.
            int stride = nav.Select("/_:triangles/_:input/@offset", NamespaceManager)
                    .OfType<XPathNavigator>()
                    .Select(o => o.ValueAsInt + 1)
                    .DefaultIfEmpty(1)
                    .Max();
            while (p.Count > 0)
            {
                // Each pass takes one vertex's indices and hands each input the one at its
                // offset, so inputs that share an offset get the same index; with VERTEX at 0 and
                // NORMAL at 1 the list 0,1,2,3 gives VERTEX 0,2 and NORMAL 1,3. If the count is
                // not a multiple of the stride, Dequeue throws partway through a pass.
                int[] vertex = Enumerable.Range(0, stride).Select(i => p.Dequeue()).ToArray();
                foreach (ColladaGeometryTriangleInput input in Inputs)
                {
                    input.Add(vertex[input.Offset]);
                }
            }
        }
    }

    /// <summary>
    /// Holds one visual_scene element, parsed on its own, so its queries are rooted at
    /// /_:visual_scene.
    /// </summary>
    public class ColladaScene
    {
        XmlDocument Document
        {
            get;
            set;
        }

        XmlNamespaceManager NamespaceManager
        {
            get;
            set;
        }

        public String Id
        {
            get
            {
                // Like Name below, this is read fresh on each access and throws if the attribute
                // is missing.
                XPathNavigator nav = Document.CreateNavigator();
                return
                    nav.Select("/_:visual_scene/@id", NamespaceManager)
                    .OfType<XPathNavigator>()
                    .Single()
                    .Value;

            }
        }

        public String Name
        {
            get
            {
                XPathNavigator nav = Document.CreateNavigator();
                return
                    nav.Select("/_:visual_scene/@name", NamespaceManager)
                    .OfType<XPathNavigator>()
                    .Single()
                    .Value;
            }
        }

        public ColladaScene(String xml)
        {
            Document = new XmlDocument();
            Document.LoadXml(xml);

            NamespaceManager = new XmlNamespaceManager(Document.NameTable);
            NamespaceManager.AddNamespace("_", "http://www.collada.org/2005/11/COLLADASchema");
        }
        /// <summary>
        /// Only direct child nodes that have an instance_geometry child match; nodes nested deeper
        /// are not returned. The result is lazy, so each enumeration builds new
        /// ColladaSceneNodeGeometry objects.
        /// </summary>
        public IEnumerable<ColladaSceneNodeGeometry> GetGeometryNodes()
        {
            XPathNavigator nav = Document.CreateNavigator();
            IEnumerable<ColladaSceneNodeGeometry> nodes =
                nav.Select("/_:visual_scene/_:node[ _:instance_geometry ]", NamespaceManager)
                    .OfType<XPathNavigator>().Select(n => new ColladaSceneNodeGeometry(n.OuterXml));

            return nodes;
        }
    }

    /// <summary>
    /// Load must run before any other method, since the others clone XPath and use
    /// NamespaceManager, which stay null until then.
    /// </summary>
    public class ColladaFile
    {
        XmlDocument Document
        {
            get;
            set;
        }

        XPathNavigator XPath
        {
            get;
            set;
        }

        XmlNamespaceManager NamespaceManager
        {
            get;
            set;
        }

        public void Load(String fileName)
        {
            Document = new XmlDocument();
            // With no resolver, DTDs and external entities referenced by the file are not fetched.
            Document.XmlResolver = null;
            Document.Load(fileName);
            XPath = Document.CreateNavigator();
            // The stored navigator stays at the root; each query method works on a clone so this
            // position is never moved.
            XPath.MoveToRoot();
            NamespaceManager = new XmlNamespaceManager(Document.NameTable);
            NamespaceManager.AddNamespace("_", "http://www.collada.org/2005/11/COLLADASchema");
        }

        public IEnumerable<String> GetSceneIds()
        {
            XPathNavigator nav = XPath.Clone();
            XPathNodeIterator scenes = nav.Select("/_:COLLADA/_:scene/_:instance_visual_scene/@url", NamespaceManager);

            // Replace removes every '#', not only a leading one, so "#Scene" becomes "Scene". The
            // sequence is lazy and is read only when enumerated.
            IEnumerable<String> ids =
                scenes.OfType<XPathNavigator>().Select(n => n.Value.Replace("#", String.Empty));

            return ids;
        }

        public IEnumerable<ColladaScene> GetScenes()
        {
            XPathNavigator nav = XPath.Clone();
            XPathNodeIterator scenes = nav.Select("/_:COLLADA/_:library_visual_scenes/_:visual_scene", NamespaceManager);

            IEnumerable<ColladaScene> cloaderScenes =
                scenes.OfType<XPathNavigator>()
                .Select(n => new ColladaScene(n.OuterXml)).ToList();

            return cloaderScenes;
        }

        public IEnumerable<ColladaGeometry> GetGeometries()
        {
            XPathNavigator nav = XPath.Clone();
            XPathNodeIterator geometries = nav.Select("/_:COLLADA/_:library_geometries/_:geometry", NamespaceManager);

            IEnumerable<ColladaGeometry> cloaderGeometries =
                geometries.OfType<XPathNavigator>()
                .Select(n => new ColladaGeometry(n.OuterXml)).ToList();

            return cloaderGeometries;
        }
    }

    /// <summary>
    /// Holds one vertices element, parsed on its own, so its queries are rooted at /_:vertices.
    /// </summary>
    public class ColladaGeometryVertices
    {
        XmlDocument Document
        {
            get;
            set;
        }

        XmlNamespaceManager NamespaceManager
        {
            get;
            set;
        }

        public String Id
        {
            get
            {
                XPathNavigator nav = Document.CreateNavigator();
                return
                    nav.Select("/_:vertices/@id", NamespaceManager)
                    .OfType<XPathNavigator>()
                    .Single()
                    .Value;

            }
        }
        /// <summary>
        /// The query runs on each read of this property, and every enumeration creates new input
        /// objects, so edits made to one of them are not seen later.
        /// </summary>
        public IEnumerable<ColladaGeometryVerticesInput> Inputs
        {
            get
            {
                XPathNavigator nav = Document.CreateNavigator();

                IEnumerable<ColladaGeometryVerticesInput> inputs =
                    nav.Select("/_:vertices/_:input", NamespaceManager)
                    .OfType<XPathNavigator>().Select(s => new ColladaGeometryVerticesInput(s.OuterXml));
                return inputs;
            }
        }

        public ColladaGeometryVertices(String xml)
        {
            Document = new XmlDocument();
            Document.LoadXml(xml);
            NamespaceManager = new XmlNamespaceManager(Document.NameTable);
            NamespaceManager.AddNamespace("_", "http://www.collada.org/2005/11/COLLADASchema");
        }
    }

    /// <summary>
    /// Holds one input element of a vertices block, parsed on its own and rooted at /_:input.
    /// </summary>
    public class ColladaGeometryVerticesInput
    {
        XmlDocument Document
        {
            get;
            set;
        }

        XmlNamespaceManager NamespaceManager
        {
            get;
            set;
        }

        public String Semantic
        {
            get
            {
                XPathNavigator nav = Document.CreateNavigator();
                return
                    nav.Select("/_:input/@semantic", NamespaceManager)
                    .OfType<XPathNavigator>()
                    .Single()
                    .Value;

            }
        }

        public String Source
        {
            get
            {
                XPathNavigator nav = Document.CreateNavigator();
                // The '#' of the URI fragment is stripped so the value can be compared with a
                // plain id, so "#Cube-positions" gives "Cube-positions". Any other '#' in the
                // value is removed as well.
                return
                    nav.Select("/_:input/@source", NamespaceManager)
                    .OfType<XPathNavigator>()
                    .Single()
                    .Value.Replace("#", String.Empty);

            }
        }

        public ColladaGeometryVerticesInput(String xml)
        {
            Document = new XmlDocument();
            Document.LoadXml(xml);
            NamespaceManager = new XmlNamespaceManager(Document.NameTable);
            NamespaceManager.AddNamespace("_", "http://www.collada.org/2005/11/COLLADASchema");
        }
    }
}
