/*
 * Recolors one race line segment according to where the followed car is and how fast it is going.
 * Every nextActionTime seconds, while the race runs and time is not paused, segments up to 99
 * waypoints ahead get red, with green and blue equal to clamp01((segment max speed - car speed) /
 * 2). The segment just behind the car is set back to white on every frame.
 */
using UnityEngine;

namespace IRDS.Game
{
    public class IRDSraceLineRendererUpdate : MonoBehaviour
    {
        /// <summary>
        /// Segment index assigned by IRDSraceLineRenderer; compared with the car's current
        /// waypoint.
        /// </summary>
        public int myNumber = 0;
        /// <summary>
        /// Throttle period in seconds between recolors of segments ahead.
        /// </summary>
        public float nextActionTime = 0.2f;
        private float startTime = 0;
        private float ellapsedT = 0.0f;
        private float myMaxSpeed = 0;
        private Color lineRendererColor = Color.clear;

        private Renderer myRenderer;

        // Use this for initialization
        void Start()
        {
            myRenderer = GetComponent<Renderer>();
            startTime = TimerStart();
        }

        // Update is called once per frame
        void Update()
        {
            if (IRDSStatistics.CurrentCar == null)
            {
                return;
            }

            int currentWaypoint = IRDSStatistics.CurrentCar.CurrentWaypointS;

            ellapsedT = getEllapsedTime(startTime);

            // The timer is reset whenever the period has passed, even if no recolor follows.
            if (ellapsedT > nextActionTime)
            {
                startTime = TimerStart();

                if (Time.timeScale != 0 && IRDSStatistics.canRace && IRDSStatistics.CurrentCar != null)
                {
                    // Only segments strictly ahead and fewer than 100 waypoints away.
                    if (myNumber > currentWaypoint && myNumber < (currentWaypoint + 100))//hace el pintado de la marca para la iteraccion de adelante del waypoint actual
                    {
                        myMaxSpeed = IRDSStatistics.CurrentCar.GetMaxSpeedEspec(myNumber);
                        lineRendererColor = Color.white;
                        lineRendererColor.r = 1;
                        // Example: max speed 30 and car speed 29 give 0.5, a pink line; 2 or more
                        // below the limit gives white, and at or over it gives pure red.
                        lineRendererColor.g = Mathf.Clamp01((myMaxSpeed - IRDSStatistics.CurrentCar.GetCarInputs().GetCarSpeed()) / 2.0f); ;
                        lineRendererColor.b = Mathf.Clamp01((myMaxSpeed - IRDSStatistics.CurrentCar.GetCarInputs().GetCarSpeed()) / 2.0f); ;

                        myRenderer.material.SetColor("_Color", lineRendererColor);
                        myRenderer.material.SetColor("_Emission", lineRendererColor);
                    }
                }
            }

            if (IRDSStatistics.CurrentCar && IRDSStatistics.canRace )
            {
                // Matches only the single segment at currentWaypoint - 1.
                if (myNumber < currentWaypoint && myNumber > (currentWaypoint - 2))//borra las marcas de atras 
                {
                    lineRendererColor = Color.white;
                    myRenderer.material.SetColor("_Color", lineRendererColor);
                    myRenderer.material.SetColor("_Emission", lineRendererColor);
                }
            }
        }


        float getEllapsedTime(float startTime1)
        {
            float ellapsedTime = 0;
            float currentTime = Time.time;
            ellapsedTime = ((currentTime) - (startTime1));

            return ellapsedTime;
        }

        float TimerStart()
        {
            return Time.time;
        }
    }
}
