/*
 * Keeps the race-wide driver list and standings, runs the start countdown, and publishes race
 * events for the car the player follows. Each frame that time is not paused, Update sorts the
 * drivers with the comparer for the manager's race mode, writes each list index plus one back to
 * the car as its race position, and raises position events. It also notices when the static
 * CurrentCar changes and moves its lap and wrong-way subscriptions to the new car. StartTheRace
 * starts a coroutine that counts down, sets the static canRace flag and stamps one shared start
 * time on every driver. The static helpers reach the component through the singleton's _instance.
 */
using System.Collections;
using System.Collections.Generic;
using IRDS.AI;
using IRDS.Camara;
using UnityEngine;

namespace IRDS.Game
{
    public class IRDSStatistics : IRDSMonobehaviorSingleton<IRDSStatistics>
    {

        /// <summary>
        /// Not read anywhere in this class.
        /// </summary>
        public bool dontAddCops = true;

        /// <summary>
        /// While true the countdown coroutine idles frame by frame; StartTheRace clears it before
        /// starting the coroutine.
        /// </summary>
        public bool startRaceManually;
        public AudioClip StartRace;
        public AudioClip StartRace2;

        /// <summary>
        /// Number of countdown ticks; with 3 the coroutine raises 1, 2 and 3 one second apart.
        /// </summary>
        public int startCounterTime = 3;

        public IRDSManager manager;
        /// <summary>
        /// Static race gate: false after Awake or Initialize, true once the countdown ends; Update
        /// and the race line updaters check it.
        /// </summary>
        public static bool canRace = false;
        public static IRDSCarControllerAI CurrentCar;
        /// <summary>
        /// Race position of the flag carrier, written only in CaptureTheFlag mode.
        /// </summary>
        public static int racePositionFlag = 0;

        /// <summary>
        /// Work fields filled by timeFormat; they persist between calls.
        /// </summary>
        private int day;
        private int hour;
        private int min;
        private int sec;
        private int fraction;

        private int currentCarPosition = 0;
        public static int totalLaps = 5;

        string timeCounter;

        /// <summary>
        /// Live driver list; Update re-sorts it in place each frame, so its order is the standings
        /// order.
        /// </summary>
        private List<IRDSCarControllerAI> OpponentsVar = new List<IRDSCarControllerAI>();

        /// <summary>
        /// Time.time at which the countdown released the race; shared by every driver.
        /// </summary>
        public static float raceStartTime = 0;

        public static bool GetCanRace()
        {
            return canRace;
        }

        public static void SetCanRace(bool flag)
        {

            canRace = flag;

        }

        public static IRDSCarControllerAI GetCurrentCar()
        {
            return CurrentCar;
        }

        public static void SetCurrentCar(IRDSCarControllerAI car)
        {

            CurrentCar = car;

        }

        [System.Obsolete("IRDSCarCamera is no longer forced to be used, so is no longer referenced on IRDSStatisticsClass", true)]
        public IRDSCarCamera GetCarCamera()
        {         
            return null;
        }

        /// <summary>
        /// Returns a copy, so changes to the array do not touch the standings.
        /// </summary>
        public IRDSCarControllerAI[] GetAllDrivers()
        {
            return OpponentsVar.ToArray();
        }

        /// <summary>
        /// Returns the live list itself; adding or removing here changes what Update sorts.
        /// InitializeDriverList replaces the list, so a list obtained earlier stops being updated.
        /// </summary>
        public List<IRDSCarControllerAI> GetAllDriversList()
        {
            return OpponentsVar;
        }       

        /// <summary>
        /// Adds a car only if it has a drivetrain or uses external physics, and never adds it
        /// twice.
        /// </summary>
        public void AddOpponent(IRDSCarControllerAI newOpp )
        {
            if (newOpp.GetComponent<IRDSCarControllInput>().Drivetrain || newOpp.isExternalCarPhysics )
            {
                if (!OpponentsVar.Contains(newOpp))
                {                    
                    OpponentsVar.Add(newOpp);
                }
            }
        }

        /// <summary>
        /// Returns false when the car was not in the list.
        /// </summary>
        public bool RemoveOpponent(IRDSCarControllerAI Opp)
        {
            return OpponentsVar.Remove(Opp);            
        }

        /// <summary>
        /// Reads the position last stored by UpdateDriversPositions, not a fresh calculation.
        /// </summary>
        public int GetCarPosition(IRDSCarControllerAI carToFind)
        {
            return carToFind.racePosition ;
        }


        #region Events
        /// <summary>
        /// Raised by UpdateDriversPositions for every car whose index no longer matches its stored
        /// position, with the old and new values.
        /// </summary>
        public delegate void OnRacePositionChanged(int oldRacePosition, int newRacePosition);
        public event OnRacePositionChanged onRacePositionChanged;

        /// <summary>
        /// Raised once per update after any position changed.
        /// </summary>
        public delegate void OnRacePositionChangedAnyCar();
        public event OnRacePositionChangedAnyCar onRacePositionChangedAnyCar;

        public delegate void OnCurrentCarChanged();
        public event OnCurrentCarChanged onCurrentCarChanged;

        /// <summary>
        /// Raised from the current car's lap callback, and once right away when the current car
        /// changes, so listeners get the present lap.
        /// </summary>
        public delegate void OnCurrentCarLapCompleted(int currentLap);
        public event OnCurrentCarLapCompleted onCurrentCarLapCompleted;

        public delegate void OnCurrentCarWrongWay(bool wrongWay);
        public event OnCurrentCarWrongWay onCurrentCarWrongWay;

        public delegate void OnCurrentCarPositionChange(int newPosition);
        public event OnCurrentCarPositionChange onCurrentCarPositionChange;

        public delegate void OnStartingInitialCount();
        public event OnStartingInitialCount onStartingInitialCount;

        /// <summary>
        /// Receives 1..startCounterTime during the countdown and -1 one second after the race
        /// starts.
        /// </summary>
        public delegate void OnInitialCounting(int count);
        public event OnInitialCounting onInitialCounting;

        public delegate void OnRaceStart();
        public event OnRaceStart onRaceStart;

        public delegate void OnRaceRestarted();
        /// <summary>
        /// Static, so it stays subscribed across Initialize, which raises it.
        /// </summary>
        public static event OnRaceRestarted onRaceRestarted;
        #endregion

        /// <summary>
        /// Clears the manual-start flag before starting the coroutine, or its loop would keep
        /// waiting.
        /// </summary>
        public void StartTheRace()
        {
            startRaceManually = false;
            StartCoroutine(StartRaceCounter());
        }

        /// <summary>
        /// Refills the manager's driver list with every car controller found in the scene,
        /// re-initializes each car, then resets this component through Initialize.
        /// </summary>
        public static void RestartRaceWithoutDestroyingCars()
        {
            IRDSCarControllerAI[] cars = FindObjectsOfType(typeof(IRDSCarControllerAI)) as IRDSCarControllerAI[];
            _instance.manager.OpponentsVar.Clear();

            for (int i = 0; i < cars.Length; i++)
            {
                _instance.manager.OpponentsVar.Add(cars[i]);
                cars[i].Initialize();
            }

            Initialize();
        }

        /// <summary>
        /// Destroys each driver's whole root object at once, then empties the list so no destroyed
        /// cars remain in it.
        /// </summary>
        public static void DestroyAllCars()
        {
            foreach (var driver in _instance.OpponentsVar)
            {
                DestroyImmediate(driver.transform.root.gameObject);
            }

            _instance.OpponentsVar.Clear();
        }

        /// <summary>
        /// Runs Awake and Start again, which clears canRace and re-reads the manager, then tells
        /// listeners the race was restarted.
        /// </summary>
        public static void Initialize()
        {          
            _instance.Awake();
            _instance.Start();

            if(onRaceRestarted != null)
            {
                onRaceRestarted();
            }
        }

        /// <summary>
        /// Registers this component as the singleton and keeps the race closed until the countdown
        /// opens it.
        /// </summary>
        protected override void Awake()
        {
            _instance = this;
            manager = IRDSManager.Instance;
            canRace = false;
        }

        void Start()
        {
            
        }

        /// <summary>
        /// Builds a new list from the manager's drivers, keeping those that have a drivetrain or
        /// external physics and also a car pilot, without duplicates.
        /// </summary>
        public void InitializeDriverList()
        {           
            OpponentsVar = new List<IRDSCarControllerAI>();

            if (_instance == null)
            {
                _instance = this;
            }                                                    
            
            foreach (IRDSCarControllerAI driver in IRDSManager.Instance.OpponentsVar)
            {                
                if (driver.GetCarInputs().Drivetrain || driver.isExternalCarPhysics)
                {                                                                                                                    
                    if ( driver.GetCarInputs().carPilot  )
                    {
                        if (!OpponentsVar.Contains(driver))
                        {
                            OpponentsVar.Add(driver);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs a full standings pass on demand; it still does nothing while Time.timeScale is 0.
        /// </summary>
        public static void ForceStandingsUpdate()
        {
            _instance.Update();
        }

        void Update()
        {
            // Marks the followed car's sound controller as the current car every frame.
            if (CurrentCar != null && CurrentCar.GetCarInputs() != null &&
                CurrentCar.GetCarInputs().soundController != null)
            {
                CurrentCar.GetCarInputs().soundController.currentCar = true;
            }

            // A paused game (time scale 0) freezes standings and the change check below.
            if (Time.timeScale != 0)
            {
                // Sorting must come before GetPosition, because positions are taken from list
                // indices.
                OpponentsVar.Sort(compareOppPosition);

                GetPosition();


                // Only acts once the race is running, so a car set during the countdown is wired
                // when the race starts.
                if (canRace && CurrentCar != null && lastCurrentCar != CurrentCar)
                {
                    if (onCurrentCarChanged != null)
                    {
                        onCurrentCarChanged();
                    }

                    // Unsubscribing the previous car stops it from still raising lap and wrong-way
                    // events after the switch.
                    if (lastCurrentCar != null)
                    {
                        lastCurrentCar.NavigateTWaypoints.OnLapCompletedValue -= TriggerCurrentCarLapCompletedEvent;
                        lastCurrentCar.NavigateTWaypoints.OnWrongWay -= TriggerWrongWayEvent;
                    }

                    CurrentCar.NavigateTWaypoints.OnLapCompletedValue += TriggerCurrentCarLapCompletedEvent;
                    CurrentCar.NavigateTWaypoints.OnWrongWay += TriggerWrongWayEvent;

                    TriggerCurrentCarLapCompletedEvent(CurrentCar.NavigateTWaypoints.Lap);

                    lastCurrentCar = CurrentCar;
                }
            }
        }

        /// <summary>
        /// The car whose events are currently subscribed; compared with CurrentCar to detect a
        /// switch.
        /// </summary>
        IRDSCarControllerAI lastCurrentCar;

        void TriggerWrongWayEvent(bool wrongWay)
        {
            if(onCurrentCarWrongWay != null)
            {
                onCurrentCarWrongWay(wrongWay);
            }
        }

        void TriggerCurrentCarLapCompletedEvent(int lap)
        {
            if(onCurrentCarLapCompleted!= null)
            {
                onCurrentCarLapCompleted(lap);
            }
        }

        /// <summary>
        /// Loops until canRace is true. With startRaceManually set it only yields a frame per pass.
        /// Otherwise, unless the game manager's carreraDeEspera flag skips the count, it waits one
        /// second and then ticks once a second; with startCounterTime 3 the race opens about four
        /// seconds after the start.
        /// </summary>
        IEnumerator  StartRaceCounter()
        {
            if (onStartingInitialCount != null)
            {
                onStartingInitialCount();
            }

            while (!canRace)
            {
                if (!startRaceManually)
                {
                    if (!GameManager.instance.carreraDeEspera)
                    {
                        yield return new WaitForSeconds(1.0f);

                        // Raises 1..startCounterTime, each followed by a one-second wait.
                        for (int sec = 1; sec < startCounterTime + 1; sec++)
                        {
                            if (onInitialCounting != null)
                            {
                                onInitialCounting(sec);
                            }

                            yield return new WaitForSeconds(1.0f);
                        }
                    }

                    // Opening the gate before stamping times lets cars and listeners see the race
                    // as running.
                    canRace = true;

                    // One timestamp for all drivers so their total times share the same origin.
                    float sTime = Time.time;
                    raceStartTime = sTime;

                    foreach (IRDSCarControllerAI piloto in OpponentsVar)
                    {
                        piloto.SetStartTime(sTime);
                    }

                    if(onRaceStart != null)
                    {
                        onRaceStart();
                    }

                    // The -1 tick comes one second after the start, after onRaceStart.
                    yield return new WaitForSeconds(1.0f);

                    if (onInitialCounting != null)
                    {
                        onInitialCounting(-1);
                    }
                }

                // Once canRace is true this yield is the last pass, and the loop then ends.
                yield return null;
            };
        }
        #region Methods
        /// <summary>
        /// Reassigns positions from the sorted order first, then reads the current car's new
        /// position and reports it only if it differs.
        /// </summary>
        void GetPosition()
        {
            UpdateDriversPositions();

            int pastPosition = currentCarPosition;
            searchMyPosition();

            if(pastPosition != currentCarPosition && onCurrentCarPositionChange != null)
            {
                onCurrentCarPositionChange(currentCarPosition);
            }
        }

        public int GetCurrentCarPosition()
        {
            return currentCarPosition;
        }

        public float GetCurrentCarTotalTime()
        {
            if(CurrentCar != null)
            {
                return CurrentCar.GetTotalTime();
            }

            return 0;
        }

        /// <summary>
        /// Formats the current car's total time, or zero when there is no current car, through the
        /// shared timeCounter field.
        /// </summary>
        public string GetCurrentCarTotalTimeString()
        {
            if (CurrentCar != null)
            {
                timeFormat(CurrentCar.GetTotalTime(), out timeCounter);
                return timeCounter;
            }

            timeFormat(0, out timeCounter);
            return timeCounter;
        }

        public bool GetCurrentCarEndRace()
        {
            if(CurrentCar != null)
            {
                return CurrentCar.GetEndRace();
            }

            return false;
        }

        /// <summary>
        /// Sort comparer for the manager's race mode; negative means x ranks ahead. LastManStanding
        /// orders two finished cars by their stored race position, otherwise by Position. SpeedTrap
        /// puts more speed-trap points first and falls back to Position when both have zero.
        /// CaptureTheFlag puts a finished flag holder first. The default mode puts finished cars
        /// first, fastest total time first among them, and orders the rest by ascending Position.
        /// </summary>
        int compareOppPosition(IRDSCarControllerAI x, IRDSCarControllerAI y)
        {
            switch (manager.raceModes)
            {
                case IRDSManager.RaceModes.LastManStanding:

                    if (x.GetEndRace() && y.GetEndRace())
                    {
                        return x.racePosition.CompareTo(y.racePosition);
                    }
                    else
                    {
                        return x.Position.CompareTo(y.Position);
                    }

                case IRDSManager.RaceModes.SpeedTrap:

                    if (y.speedTrapPoints == 0 && x.speedTrapPoints == 0)
                    {
                        return x.Position.CompareTo(y.Position);
                    }
                    else
                    {
                        return y.speedTrapPoints.CompareTo(x.speedTrapPoints);
                    }
                case IRDSManager.RaceModes.CaptureTheFlag:

                    // si estamos en modo captura sortear las posiciones y tener en cuenta al flag carrier
                    if (x.GetEndRace() && x.haveTheFlag)
                    {
                        return -1;
                    }
                    else if (y.GetEndRace() && y.haveTheFlag)
                    {
                        return 1;
                    }
                    else
                    {
                        return x.Position.CompareTo(y.Position);
                    }

                default :
                    if (x.GetEndRace() && y.GetEndRace() )
                    {
                        return x.GetTotalTime().CompareTo(y.GetTotalTime());
                    }
                    else if (x.GetEndRace())
                    {
                        return -1;
                    }
                    else if(y.GetEndRace())
                    {
                        return 1;
                    }
                    else                    
                    {
                        return x.Position.CompareTo(y.Position);
                    }
            }            
        }

        /// <summary>
        /// Not used by the sort in Update.
        /// </summary>
        int compareOppTotalTime(IRDSCarControllerAI x, IRDSCarControllerAI y)
        {
            return x.GetTotalTime().CompareTo(y.GetTotalTime());
        }

        /// <summary>
        /// Walks the sorted list and gives the car at index i the position i + 1. Only cars whose
        /// stored position differs are touched. The change flag is set even when the car is skipped
        /// afterwards.
        /// </summary>
        void UpdateDriversPositions()
        {
            bool ThereWasAnyChange = false;

            for (int i = 0; i < OpponentsVar.Count; i++)
            {
                int newRacePosition = i + 1;

                if (OpponentsVar[i].racePosition != newRacePosition)
                {
                    ThereWasAnyChange = true;

                    if (OpponentsVar[i] == null) { continue; }


                    if (onRacePositionChanged != null)
                    {
                        onRacePositionChanged(OpponentsVar[i].racePosition, newRacePosition);
                    }


                    // Caches the network component on first use; a car without one is skipped
                    // after its position-changed event has already been raised.
                    if (!OpponentsVar[i].cochePhoton)
                    {
                        if (OpponentsVar[i] == null) { continue; }
                        OpponentsVar[i].cochePhoton = OpponentsVar[i].GetComponent<CochePhoton>();
                        if (!OpponentsVar[i].cochePhoton) { continue; }
                    }

                    // Once the network component reports the race finished, the car's position is
                    // frozen while others still move around it.
                    if (!OpponentsVar[i].cochePhoton.finCarrera)
                    {
                        OpponentsVar[i].racePosition = newRacePosition;
                        OpponentsVar[i].cochePhoton.posicion = newRacePosition;

                        //Gestion de misiones que van mirando mis posiciones de adelantamiento en carrera
                        if (OpponentsVar[i].cochePhoton.soyJugador)
                        {
                            GameManager.instance.ComprobarMisionesDeAdelantamiento(newRacePosition);
                            GameManager.instance.indicadores.ActualizarPosicion(newRacePosition);
                        }
                    }

                    if (manager.raceModes == IRDSManager.RaceModes.CaptureTheFlag && OpponentsVar[i].haveTheFlag)
                    {
                        racePositionFlag = newRacePosition;
                    }

                    // Passes the car's stored race position to its sound controller, which is the
                    // old value if it was frozen above.
                    if (OpponentsVar[i] != null && OpponentsVar[i].GetCarInputs() != null &&
                         OpponentsVar[i].GetCarInputs().soundController != null)
                    {
                        OpponentsVar[i].GetCarInputs().soundController.racePosition = OpponentsVar[i].racePosition;
                    }

                    OpponentsVar[i].TriggerOnPositionChanged();
                }
            }
            
            if(ThereWasAnyChange && onRacePositionChangedAnyCar != null)
            {
                onRacePositionChangedAnyCar();
            }
        }        

        /// <summary>
        /// Splits seconds into hours, minutes, seconds and hundredths. When hour is 0 only
        /// min:sec:hundredths is output, otherwise hours are included while day is 0. Example:
        /// 65.25 gives hour 0, min 1, sec 5, fraction 25, shown as "01:05:25"; 3725.5 gives
        /// "01:02:05:50".
        /// </summary>
        void timeFormat(float ellapsedTime, out string timeCounter)
        {
            float actualTime = ellapsedTime;
            hour = Mathf.FloorToInt(actualTime / 3600);
            min = Mathf.FloorToInt((actualTime - (hour * 3600)) / 60);
            sec = Mathf.FloorToInt((actualTime - (hour * 3600) - (min * 60)));
            fraction = Mathf.FloorToInt((actualTime - (hour * 3600) - (min * 60) - (sec))*100f);
            timeCounter = null;

            if (day == 0)
            {
                timeCounter = string.Format("{0:00}:{1:00}:{2:00}:{3:00}", hour, min, sec, fraction);
            }

            if (hour == 0)
            {
                timeCounter = string.Format("{0:00}:{1:00}:{2:00}", min, sec, fraction);
            }
            else if (day != 0)
            {
                timeCounter = string.Format("{0:00}:{1:00}:{2:00}:{3:00}:{4:00}", day, hour, min, sec, fraction);
            }
        }

        float TimerStart()
        {
            return Time.time;
        }

        float getEllapsedTime(float startTime1)
        {
            float ellapsedTime = 0;
            float currentTime = Time.time;

            ellapsedTime = ((currentTime) - (startTime1));

            return ellapsedTime;
        }

        /// <summary>
        /// Leaves the last value in place when there is no current car.
        /// </summary>
        void searchMyPosition()
        {
            if (CurrentCar != null)
            {
                currentCarPosition = CurrentCar.racePosition;
            }
        }
        #endregion
    }
}
