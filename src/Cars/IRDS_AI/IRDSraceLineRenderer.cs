/*
 * Draws the race line as a ribbon over the track, one child mesh per waypoint segment. Start finds
 * the waypoint manager, creates a child object for each segment with a mesh renderer, a cyan
 * material and an IRDSraceLineRendererUpdate that recolors it later, then walks the serialized
 * waypoints. For each waypoint AddRaceLine stores a section in a ring buffer linked to the
 * previous one, and drawMesh writes the quad between those two sections into that segment's mesh.
 * When the manager auto-closes the track, one more section built from the third waypoint is added.
 */
using UnityEngine;

namespace IRDS.Game
{
    public class IRDSraceLineRenderer : MonoBehaviour
    {

        /// <summary>
        /// One cross-section of the ribbon: centre, normal, left and right edges, tangent, and the
        /// buffer index of the section before it (-1 if none).
        /// </summary>
        private class MarkSection
        {
            public Vector3 pos = Vector3.zero;
            public Vector3 normal = Vector3.zero;
            public Vector4 tangent = Vector4.zero;
            public Vector3 posl = Vector3.zero;
            public Vector3 posr = Vector3.zero;
            public float intensity = 0.0f;
            public int lastIndex = 0;
        }


        /// <summary>
        /// Capacity of the ring buffer; indices past it wrap around.
        /// </summary>
        public int maxMarks = 1024;
        /// <summary>
        /// Full ribbon width; each edge lies half of it from the centre.
        /// </summary>
        public float markWidth = 0.275f;
        /// <summary>
        /// Lift along the normal to keep the ribbon just above the road surface.
        /// </summary>
        public float groundOffset = 0.02f;
        public float minDistance = 0.1f;
        private MarkSection[] skidmarks = new MarkSection[3];
        private GameObject[] raceLine;
        public Shader shade;
        private int indexShift = 0;

        /// <summary>
        /// Total sections added so far; never reset, so it can exceed maxMarks.
        /// </summary>
        private int numMarks = 0;
        /// <summary>
        /// Set by AddRaceLine and cleared by drawMesh, so each new section is drawn into a mesh
        /// only once.
        /// </summary>
        private bool updated = false;

        // Use this for initialization
        void Start()
        {
            IRDSWPManager mySegmenteManager = FindObjectOfType(typeof(IRDSWPManager)) as IRDSWPManager;
            raceLine = new GameObject[mySegmenteManager.GetNumsegments()];

            skidmarks = new MarkSection[maxMarks];

            for (int t = 0; t < maxMarks; t++)
            {
                skidmarks[t] = new MarkSection();
            }

            for (int t =0; t < mySegmenteManager.numSegments; t ++)
            {
                raceLine[t] = new GameObject();
                raceLine[t].AddComponent <MeshFilter>();
                raceLine[t].AddComponent <MeshRenderer>();
                raceLine[t].AddComponent<IRDSraceLineRendererUpdate>();

                raceLine[t].GetComponent<MeshRenderer>().material = new Material(shade);
                raceLine[t].GetComponent<MeshRenderer>().material.SetColor("_Color", Color.cyan);
                raceLine[t].GetComponent<MeshRenderer>().material.SetColor("_Emission", Color.cyan);
                raceLine[t].GetComponent<MeshRenderer>().material.SetColor("_Spec", Color.black);
                // Reuses this object's own texture for every segment.
                raceLine[t].GetComponent<MeshRenderer>().material.mainTexture = transform.GetComponent<Renderer>().material.mainTexture;



                raceLine[t].transform.parent = transform;
                raceLine[t].name = "RaceLine" + t;
                raceLine[t].GetComponent<Renderer>().shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
                raceLine[t].GetComponent<Renderer>().receiveShadows = false;

                // Tells the updater which segment it is, compared against the current car's
                // waypoint.
                raceLine[t].GetComponent<IRDSraceLineRendererUpdate>().myNumber = t;
            }


            var aux =  mySegmenteManager.waypointsSerialized.ToArray();
            var wRig = mySegmenteManager.waypointsRightSerialized.ToArray();
            var wLef = mySegmenteManager.waypointsLeftSerialized.ToArray();

            // -1 means the first section has no predecessor.
            int lastIndex = -1;
            int i = 1;

            foreach (var t in aux)
            {
                // Wraps the segment counter back to 1 when it reaches the number of right-side
                // waypoint entries.
                if (i >= IRDSWPManager.currentWaypointRight.Length)
                {
                    i = 1;
                }

                if(i!=0) {
                    // Feeds back the returned index so each section links to the one before it.
                    lastIndex = AddRaceLine(t.position, t.up, lastIndex);
                    drawMesh(i);
                }
                i++;
            }

            if ((FindObjectOfType(typeof(IRDSWPManager)) as IRDSWPManager).AutoClose)
            {
                // Saved so the waypoint's rotation can be restored after it is borrowed below.
                Quaternion rot = aux[2].rotation;

                if (i >= IRDSWPManager.currentWaypointRight.Length)
                {
                    i = 2;
                }

                // Temporarily turns the right waypoint toward its left partner to read the
                // resulting X angle, then puts its rotation back.
                Quaternion wRot = wRig[IRDSWPManager.currentWaypointRight[i]].rotation;
                wRig[IRDSWPManager.currentWaypointRight[i]].LookAt(wLef[IRDSWPManager.currentWaypointLeft[i]]);
                float AngleX = wRig[IRDSWPManager.currentWaypointRight[i]].rotation.eulerAngles.x;
                wRig[IRDSWPManager.currentWaypointRight[i]].rotation = wRot;

                // Uses that angle as the roll of the third waypoint, only long enough to add the
                // closing section.
                wRot = Quaternion.Euler(aux[2].rotation.eulerAngles.x, aux[2].rotation.eulerAngles.y, AngleX);
                aux[2].rotation = wRot;

                lastIndex = AddRaceLine(aux[2].position, aux[2].up, lastIndex);
                aux[2].rotation = rot;

                drawMesh(i);                
            }                        
        }


        /// <summary>
        /// Stores a section at numMarks modulo maxMarks and returns its running index for the next
        /// call. With a predecessor, the side direction is the cross product of the step from the
        /// previous section and the normal, and the edges lie markWidth / 2 (0.1375 by default) to
        /// either side. If the predecessor was a chain start, it takes the same tangent and edge
        /// positions. Example: the first call with -1 returns 0, the next call given 0 returns 1.
        /// </summary>
        public int AddRaceLine(Vector3 pos, Vector3 normal, int lastIndex)
        {
            var skid = skidmarks[numMarks % maxMarks];
            skid.pos = pos + normal * groundOffset;
            skid.normal = normal;
            skid.lastIndex = lastIndex;

            if (lastIndex != -1) {
                var lastSkid = skidmarks[lastIndex % maxMarks];
                Vector3 skidDir = Vector3.Cross(skid.pos - lastSkid.pos, normal).normalized;
                skid.posl = skid.pos + skidDir * markWidth * 0.5f;
                skid.posr = skid.pos - skidDir * markWidth * 0.5f;
                skid.tangent = new Vector4(skidDir.x, skidDir.y, skidDir.z, 1);
     
                if (lastSkid.lastIndex == -1) {
                    lastSkid.tangent = skid.tangent;
                    lastSkid.posl = skid.pos + skidDir * markWidth * 0.5f;
                    lastSkid.posr = skid.pos - skidDir * markWidth * 0.5f;
                }
            }
            numMarks++;
            updated = true;
            return numMarks - 1;
        }


        /// <summary>
        /// Rebuilds one segment's mesh only if a section was added since the last draw. The mesh is
        /// cleared first, so an unlinked section leaves it empty.
        /// </summary>
        void drawMesh(int w)
        {
            if (!updated)
                { return; }
                updated = false;

            Mesh mesh = raceLine[w].GetComponent<MeshFilter>().mesh;
            mesh.Clear();

            int availableMarks = 0;

            // Only the newest section's slot can match, and only if it links to a predecessor
            // still inside the buffer, so at most one quad is built.
            for (int i = 0; i < numMarks && i < maxMarks; i++)
            {
                if (i == (numMarks - 1) % maxMarks && skidmarks[i].lastIndex != -1 && skidmarks[i].lastIndex > numMarks - maxMarks)
                {
                    availableMarks++;
                }
            }

            Vector3[] vertices = new Vector3[availableMarks * 4];
            Vector3[] normals = new Vector3[availableMarks * 4];
            Vector4[] tangents = new Vector4[availableMarks * 4];
            Color[] colors = new Color[availableMarks * 4];
            Vector2[] uvs = new Vector2[availableMarks * 4];
            int[] tris = new int[availableMarks * 6];

            availableMarks = 0;

            for (int i = 0; i < numMarks && i < maxMarks; i++)
            {
                if (i == (numMarks - 1) % maxMarks && skidmarks[i].lastIndex != -1 && skidmarks[i].lastIndex > numMarks - maxMarks)
                {
                    var curSkid = skidmarks[i];
                    var lastSkid = skidmarks[curSkid.lastIndex % maxMarks];

                    // Quad corners: previous left, previous right, current left, current right.
                    vertices[availableMarks * 4] = lastSkid.posl;
                    vertices[availableMarks * 4 + 1] = lastSkid.posr;
                    vertices[availableMarks * 4 + 2] = curSkid.posl;
                    vertices[availableMarks * 4 + 3] = curSkid.posr;

                    normals[availableMarks * 4] = lastSkid.normal;
                    normals[availableMarks * 4 + 1] = lastSkid.normal;
                    normals[availableMarks * 4 + 2] = curSkid.normal;
                    normals[availableMarks * 4 + 3] = curSkid.normal;

                    tangents[availableMarks * 4] = lastSkid.tangent;
                    tangents[availableMarks * 4 + 1] = lastSkid.tangent;
                    tangents[availableMarks * 4 + 2] = curSkid.tangent;
                    tangents[availableMarks * 4 + 3] = curSkid.tangent;

                    colors[availableMarks * 4] = new Color(0, 0, 0, 1);
                    colors[availableMarks * 4 + 1] = new Color(0, 0, 0, 1);
                    colors[availableMarks * 4 + 2] = new Color(0, 0, 0, 1);
                    colors[availableMarks * 4 + 3] = new Color(0, 0, 0, 1);

                    // The texture spans the quad once, across the width and along the length.
                    uvs[availableMarks * 4] = new Vector2(0, 0);
                    uvs[availableMarks * 4 + 1] = new Vector2(1, 0);
                    uvs[availableMarks * 4 + 2] = new Vector2(0, 1);
                    uvs[availableMarks * 4 + 3] = new Vector2(1, 1);

                    // Two triangles, 0-2-1 and 2-3-1, cover the quad.
                    tris[availableMarks * 6] = availableMarks * 4;
                    tris[availableMarks * 6 + 2] = availableMarks * 4 + 1;
                    tris[availableMarks * 6 + 1] = availableMarks * 4 + 2;

                    tris[availableMarks * 6 + 3] = availableMarks * 4 + 2;
                    tris[availableMarks * 6 + 5] = availableMarks * 4 + 1;
                    tris[availableMarks * 6 + 4] = availableMarks * 4 + 3;

                    availableMarks++;
                }
            }

            mesh.vertices = vertices;
            mesh.normals = normals;
            mesh.tangents = tangents;
            mesh.triangles = tris;
            mesh.colors = colors;
            mesh.uv = uvs;
        }
    }
}
