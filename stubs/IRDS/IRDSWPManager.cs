// Stand-in for iRDS's IRDSWPManager: the waypoints of a circuit or sub-track (race line = children of "Waypoints" or the direct children; edges = children of "WaypointsLeft"/"WaypointsRight", else the race line; pit lane through the children of "WaypointsPit"; or lists filled before Awake) and what is computed from them: distance from the start, curve and hill radii, banking, nearest edge waypoints; the main track publishes them in the static fields.
using System.Collections.Generic;
using UnityEngine;

namespace IRDS.Game
{
    public class IRDSWPManager : IRDSMonobehaviorSingleton<IRDSWPManager>
    {
        const float Straight = 1e6f;
        static readonly string[] Containers = { "Waypoints", "WaypointsLeft", "WaypointsRight", "WaypointsPit", "PitLine" };

        public static List<Transform> waypoints, waypointsLeft, waypointsRight, waypointsPits;
        public static float[] SegmentDistanceFromStart, radius, radiusHill, bankedAngle, radiusPit;
        public static int[] currentWaypointLeft, currentWaypointRight;
        public static float pitoffset = 3f, pitMaxSpeed = 22f;
        public static int pitStopSector = 10, pitEntrance, pitExit, numsegmentsPit = 100;

        public bool subTrack;
        public bool AutoClose = true;
        public bool pitsActive;
        public bool copModeActive;
        public bool dnfCarsOnOtherLayer;
        public int dnfLayer;
        public List<Transform> waypointsSerialized = new List<Transform>();
        public List<Transform> waypointsLeftSerialized = new List<Transform>();
        public List<Transform> waypointsRightSerialized = new List<Transform>();
        public List<IRDSCheckPoint> checkPoints = new List<IRDSCheckPoint>();
        public float[] SegmentDistanceFromStart1 = new float[0], radius1 = new float[0], radiusHill1 = new float[0], bankedAngle1 = new float[0];
        public int[] currentWaypointLeft1 = new int[0], currentWaypointRight1 = new int[0];
        public int numSegments;
        public float pitoffset1 = 3f;
        public int initalPitNumber_ = 1, finalPitNumber_;

        // A sub-track leaves track myMainTrackInitial (0 = main track) at mainTrackInitialWaypoint and rejoins track myMainTrackEnd at mainTrackEndWaypoint (-1: the nearest waypoint).
        public bool isOpen = true;
        public int myMainTrackInitial, mainTrackInitialWaypoint = -1, myMainTrackEnd, mainTrackEndWaypoint = -1;
        public int myRealMainTrackInitialWaypoint, myRealMainTrackEndWaypoint;
        public float myTotalDistance, avarageRadiusForSpeedSubTrack, avarageRadiusForSpeedMainTrack;

        public int GetNumsegments() => numSegments;

        protected override void Awake()
        {
            Collect();
            Compute();
            if (subTrack) return;
            _instance = this;
            if (pitsActive) BuildPitLane();
            Publish();
        }

        void Start()
        {
            if (subTrack) LinkToMainTrack();
        }

        void OnDestroy()
        {
            if (subTrack || waypoints != waypointsSerialized) return;
            waypoints = waypointsLeft = waypointsRight = waypointsPits = null;
            SegmentDistanceFromStart = radius = radiusHill = bankedAngle = radiusPit = null;
            currentWaypointLeft = currentWaypointRight = null;
        }

        void Collect()
        {
            if (waypointsSerialized.Count == 0) waypointsSerialized = Children("Waypoints", true);
            if (waypointsLeftSerialized.Count == 0) waypointsLeftSerialized = Children("WaypointsLeft", false);
            if (waypointsRightSerialized.Count == 0) waypointsRightSerialized = Children("WaypointsRight", false);
            if (waypointsLeftSerialized.Count == 0) waypointsLeftSerialized = new List<Transform>(waypointsSerialized);
            if (waypointsRightSerialized.Count == 0) waypointsRightSerialized = new List<Transform>(waypointsSerialized);
            if (checkPoints.Count == 0) checkPoints.AddRange(GetComponentsInChildren<IRDSCheckPoint>());
        }

        List<Transform> Children(string container, bool directIfMissing)
        {
            var list = new List<Transform>();
            Transform root = transform.Find(container);
            if (root == null && !directIfMissing) return list;
            foreach (Transform c in root ?? transform)
                if (root != null || System.Array.IndexOf(Containers, c.name) < 0) list.Add(c);
            return list;
        }

        void Compute()
        {
            var wp = waypointsSerialized;
            int n = wp.Count;
            numSegments = n;
            Orient(wp, AutoClose);
            Orient(waypointsLeftSerialized, AutoClose);
            Orient(waypointsRightSerialized, AutoClose);
            SegmentDistanceFromStart1 = new float[n];
            radius1 = new float[n];
            radiusHill1 = new float[n];
            bankedAngle1 = new float[n];
            currentWaypointLeft1 = new int[n];
            currentWaypointRight1 = new int[n];
            for (int i = 1; i < n; i++)
                SegmentDistanceFromStart1[i] = SegmentDistanceFromStart1[i - 1] + Vector3.Distance(wp[i - 1].position, wp[i].position);
            for (int i = 0; i < n; i++)
            {
                Vector3 a = wp[Prev(i, n, AutoClose)].position, b = wp[i].position, c = wp[Next(i, n, AutoClose)].position;
                radius1[i] = HorizontalRadius(a, b, c);
                radiusHill1[i] = HillRadius(a, b, c);
                bankedAngle1[i] = wp[i].eulerAngles.z;
                currentWaypointLeft1[i] = IRDSUtility.IRDSUtility.getNearestWayppoint(waypointsLeftSerialized, wp[i]);
                currentWaypointRight1[i] = IRDSUtility.IRDSUtility.getNearestWayppoint(waypointsRightSerialized, wp[i]);
            }
            foreach (var cp in checkPoints)
                if (cp != null && cp.myCheckPointWaypoint < 0) cp.myCheckPointWaypoint = IRDSUtility.IRDSUtility.getNearestWayppoint(wp, cp.transform);
            checkPoints.Sort((x, y) => x.myCheckPointWaypoint.CompareTo(y.myCheckPointWaypoint));
        }

        static int Prev(int i, int n, bool closed) => i > 0 ? i - 1 : (closed ? n - 1 : 0);
        static int Next(int i, int n, bool closed) => i < n - 1 ? i + 1 : (closed ? 0 : n - 1);

        static void Orient(List<Transform> list, bool closed)
        {
            int n = list.Count;
            for (int i = 0; i < n; i++)
            {
                Vector3 dir = i < n - 1 || closed ? list[Next(i, n, closed)].position - list[i].position : list[i].position - list[Prev(i, n, closed)].position;
                if (dir.sqrMagnitude < 1e-8f) continue;
                Vector3 up = list[i].up;
                if (Vector3.Cross(dir, up).sqrMagnitude < 1e-8f) up = Vector3.up;
                list[i].rotation = Quaternion.LookRotation(dir, up);
            }
        }

        static float CircleRadius(Vector2 a, Vector2 b, Vector2 c)
        {
            float ab = (b - a).magnitude, bc = (c - b).magnitude, ca = (a - c).magnitude;
            float area2 = Mathf.Abs((b.x - a.x) * (c.y - a.y) - (b.y - a.y) * (c.x - a.x));
            if (area2 < 1e-6f) return Straight;
            return Mathf.Min(ab * bc * ca / (2f * area2), Straight);
        }

        static float HorizontalRadius(Vector3 a, Vector3 b, Vector3 c) => CircleRadius(new Vector2(a.x, a.z), new Vector2(b.x, b.z), new Vector2(c.x, c.z));

        // Radius of the track in the vertical plane: positive on a crest, negative in a dip or on the flat.
        static float HillRadius(Vector3 a, Vector3 b, Vector3 c)
        {
            float s1 = new Vector2(b.x - a.x, b.z - a.z).magnitude, s2 = s1 + new Vector2(c.x - b.x, c.z - b.z).magnitude;
            float r = CircleRadius(new Vector2(0f, a.y), new Vector2(s1, b.y), new Vector2(s2, c.y));
            if (r >= Straight || s2 <= 0f) return -Straight;
            float chordY = a.y + (c.y - a.y) * (s1 / s2);
            return b.y > chordY ? r : -r;
        }

        void Publish()
        {
            waypoints = waypointsSerialized;
            waypointsLeft = waypointsLeftSerialized;
            waypointsRight = waypointsRightSerialized;
            SegmentDistanceFromStart = SegmentDistanceFromStart1;
            radius = radius1;
            radiusHill = radiusHill1;
            bankedAngle = bankedAngle1;
            currentWaypointLeft = currentWaypointLeft1;
            currentWaypointRight = currentWaypointRight1;
            pitoffset = pitoffset1;
            if (!pitsActive)
            {
                waypointsPits = new List<Transform>();
                radiusPit = new float[0];
            }
        }

        // The pit lane: a Catmull-Rom line from the race line through the children of "WaypointsPit" back to the race line, in numsegmentsPit waypoints.
        void BuildPitLane()
        {
            Transform root = transform.Find("WaypointsPit");
            if (root == null) { var go = GameObject.Find("WaypointsPit"); root = go != null ? go.transform : null; }
            if (root == null || root.childCount < 2 || waypointsSerialized.Count < 2)
            {
                pitsActive = false;
                return;
            }
            pitEntrance = IRDSUtility.IRDSUtility.getNearestWayppoint(waypointsSerialized, root.GetChild(0));
            pitExit = IRDSUtility.IRDSUtility.getNearestWayppoint(waypointsSerialized, root.GetChild(root.childCount - 1));
            var pts = new List<Vector3> { waypointsSerialized[pitEntrance].position, waypointsSerialized[pitEntrance].position };
            foreach (Transform c in root) pts.Add(c.position);
            pts.Add(waypointsSerialized[pitExit].position);
            pts.Add(waypointsSerialized[pitExit].position);
            Transform line = new GameObject("PitLine").transform;
            line.parent = transform;
            waypointsPits = new List<Transform>();
            int n = Mathf.Max(numsegmentsPit, 2);
            for (int j = 0; j < n; j++)
            {
                var wpp = new GameObject("WaypointPit_" + j).transform;
                wpp.position = CatmullRom(j / (float)(n - 1), pts);
                wpp.parent = line;
                waypointsPits.Add(wpp);
            }
            Orient(waypointsPits, false);
            radiusPit = new float[n];
            for (int j = 0; j < n; j++)
                radiusPit[j] = HorizontalRadius(waypointsPits[Prev(j, n, false)].position, waypointsPits[j].position, waypointsPits[Next(j, n, false)].position);
            initalPitNumber_ = 1;
            finalPitNumber_ = Mathf.Max(1, root.childCount - 1);
        }

        static Vector3 CatmullRom(float t, List<Vector3> p)
        {
            int sections = p.Count - 3;
            int cur = Mathf.Min(Mathf.FloorToInt(t * sections), sections - 1);
            float u = t * sections - cur;
            Vector3 a = p[cur], b = p[cur + 1], c = p[cur + 2], d = p[cur + 3];
            return 0.5f * ((-a + 3f * b - 3f * c + d) * (u * u * u) + (2f * a - 5f * b + 4f * c - d) * (u * u) + (-a + c) * u + 2f * b);
        }

        void LinkToMainTrack()
        {
            var manager = IRDSMonobehaviorSingleton<IRDS.IRDSManager>.Instance;
            if (manager != null && !manager.mainManager.Contains(this)) manager.mainManager.Add(this);
            int n = waypointsSerialized.Count;
            if (n == 0) return;
            IRDSWPManager from = Track(manager, myMainTrackInitial), to = Track(manager, myMainTrackEnd);
            if (mainTrackInitialWaypoint < 0 && from != null) mainTrackInitialWaypoint = IRDSUtility.IRDSUtility.getNearestWayppoint(from.waypointsSerialized, waypointsSerialized[0]);
            if (mainTrackEndWaypoint < 0 && to != null) mainTrackEndWaypoint = IRDSUtility.IRDSUtility.getNearestWayppoint(to.waypointsSerialized, waypointsSerialized[n - 1]);
            myRealMainTrackInitialWaypoint = myMainTrackInitial == 0 || from == null ? Mathf.Max(mainTrackInitialWaypoint, 0) : from.myRealMainTrackInitialWaypoint;
            myRealMainTrackEndWaypoint = myMainTrackEnd == 0 || to == null ? Mathf.Max(mainTrackEndWaypoint, 0) : to.myRealMainTrackEndWaypoint;
            myTotalDistance = SegmentDistanceFromStart1[n - 1];
            avarageRadiusForSpeedSubTrack = Average(radius1, 0, n - 1);
            var main = Track(manager, 0);
            if (main != null && main.radius1.Length > 0)
                avarageRadiusForSpeedMainTrack = Average(main.radius1, myRealMainTrackInitialWaypoint, myRealMainTrackEndWaypoint);
        }

        static IRDSWPManager Track(IRDS.IRDSManager manager, int number)
        {
            if (number == 0) return manager != null && manager.waypointsManager != null ? manager.waypointsManager : Instance;
            return manager != null && number - 1 < manager.mainManager.Count ? manager.mainManager[number - 1] : null;
        }

        static float Average(float[] r, int first, int last)
        {
            int n = r.Length;
            if (n == 0) return 0f;
            first = Mathf.Clamp(first, 0, n - 1);
            float sum = 0f;
            int count = 0;
            for (int i = first; count < n; i = (i + 1) % n)
            {
                sum += r[i];
                count++;
                if (i == last) break;
            }
            return sum / count;
        }
    }
}
