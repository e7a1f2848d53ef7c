using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using IRDS.Game;
using System;

namespace IRDS.AI {
 [RequireComponent(typeof(IRDSCarControllInput))]
 [RequireComponent(typeof(IRDSNavigateTWaypoints))]
 public class IRDSCarControllerAI : MonoBehaviour {
  /// <summary>
  /// Static, so one subscriber hears every car's finish; EndRaceForced and OnLapCompleted invoke it
  /// with the finishing car as sender, after the instance onRaceEnd event.
  /// </summary>
  public static IRDSCarControllerAI.OnRaceEndParameter onRanceEndParameter;
  [HideInInspector]
  public CochePhoton cochePhoton;
  private Rigidbody myBody;
  [HideInInspector]
  public bool inactivo;
  private IRDSNavigateTWaypoints navigateTWaypoint;
  /// <summary>
  /// Index among the children of the scene object named WaypointsPit: getWaypointsPits shifts that
  /// child sideways by pitoffset and takes the first sampled pit waypoint in its spline section as
  /// MyPit.
  /// </summary>
  public int pitNumber = 5;
  /// <summary>
  /// Multiplies the speed-squared term of the stopping distance in GetBrake and the braking
  /// distance in its look-ahead loop, so larger values start braking earlier. DoDac overwrites it
  /// every step while DAC is active.
  /// </summary>
  public float AggressivenessOnBrake = 1.2f;
  public float speedSteeringFactor = 3.5f;
  /// <summary>
  /// Scales speed into look-ahead distance in GetLookahead and also sets the small blend toward a
  /// mass factor in getSteer.
  /// </summary>
  public float LOOKAHEAD_FACTOR = 0.33f;
  /// <summary>
  /// GeneralCalculations multiplies the peak tyre coefficient by this to get mu each step; on an
  /// unbanked corner the speed limit grows with the square root of mu, so 0.85 lowers it by about 8
  /// percent. OnLapCompleted sets it to 0.8 after the finish.
  /// </summary>
  public float CorneringSpeedFactor = 0.85f;
  public float maxDriftAngle = 0.00001f;
  /// <summary>
  /// Weight of drift counter-steer in SteeringCalculation: the drift angle divided by maxSteerLock,
  /// clamped to ±1, times this is added to the steering value.
  /// </summary>
  public float steeringDriftFactor = 0.5f;
  /// <summary>
  /// Divisor for the throttle cut while grip is exceeded or tyres slip: each step removes
  /// fixedDeltaTime divided by this, e.g. 0.02 / 0.5 = 0.04 per condition.
  /// </summary>
  public float driftingThrotleFactor = 0.5f;
  /// <summary>
  /// Weight of the track-edge offset from steerSideFilter in the target-point offset sum; the
  /// pit-lane sum applies it to trackSidesOffsetX directly.
  /// </summary>
  public float sideAvoidingFactor = 0.33f;
  /// <summary>
  /// Weight of the side-by-side opponent offset oppSideCollisionOffsetX in the same sums.
  /// </summary>
  public float collisionSideFactor = 0.33f;
  /// <summary>
  /// Weight of the overtake offset. getTargetPoint sets it to 1 each time it builds the offset sum
  /// off the pit lane, so from then on the pit-lane sum also uses 1.
  /// </summary>
  public float overtakeFactor = 0.33f;
  /// <summary>
  /// Added to an opponent's speed in checkOpponentState, so the plain speed test needs this car to
  /// be at least this much faster; it is also subtracted in the closing-speed term rsrw.
  /// </summary>
  public float overtakeSpeedDiference = 1f;
  /// <summary>
  /// Range of the random term GetAccel adds to its throttle request, so larger values make a car
  /// wobble more around its target speed.
  /// </summary>
  public float humanError = 0.05f;
  /// <summary>
  /// Lower bound, with the next field the upper bound, for lateral offset steps;
  /// GeneralCalculations, the avoidance filters and the overtake logic clamp their per-step
  /// increments to this range.
  /// </summary>
  public float overtakeOffsetIncrementMin = 0.005f;
  public float overtakeOffsetIncrementMax = 0.03f;
  /// <summary>
  /// Downshift threshold as a fraction of the current gear's speed in controllerAI; with 0.4 and a
  /// gear speed of 50 the AI drops a gear below 20.
  /// </summary>
  public float shifFactor = 0.4f;
  /// <summary>
  /// pitting keeps fuelling until fuelTankBody.mass reaches this, at the rate fuelLoad adds per
  /// call.
  /// </summary>
  public float fuelTankCapacity = 75;
  public float tyrechangePorcentage = 0.5f;
  public float fuelloadPorcentage = 0.5f;
  /// <summary>
  /// Speed band used by GetAccel: full throttle until speed plus this reaches the limit, none once
  /// speed exceeds the limit minus this.
  /// </summary>
  public float FullAccelMaring = 2;
  /// <summary>
  /// Signed straight-line window for opponent checks: cars farther ahead than this or farther
  /// behind than backCollDist are skipped in checkOpponentState.
  /// </summary>
  public float frontCollDist = 300;
  public float backCollDist = 50;
  /// <summary>
  /// Lateral clearance kept from track edges, obstacles and overtaken cars, always added to half
  /// the car width.
  /// </summary>
  public float sideMargin = 1.5f;
  public float heightMargin = 5;
  /// <summary>
  /// Gap added to the opponent and obstacle braking distances; times the closing-speed term it also
  /// sets the tailgate distance.
  /// </summary>
  public float LENGTH_MARGIN = 2;
  /// <summary>
  /// Lateral gap below which a car or obstacle alongside triggers a side step; also part of the
  /// required clearance in the overtake and obstacle logic.
  /// </summary>
  public float SIDE_MARGIN = 1f;
  public string driverName = "Player";
  /// <summary>
  /// Opponents this car reacts to, rebuilt by GetOpponents and shortened by MakeMeInvisible on
  /// other cars; the per-opponent arrays below use the same index.
  /// </summary>
  public List<IRDSCarControllerAI> OpponentsVar = new List<IRDSCarControllerAI>();
  /// <summary>
  /// Per-opponent flags, cleared and refilled by checkOpponentState each time GetOpponentsAvoidance
  /// runs; their length comes from UpdateOppQuantity or UpdateOppVarsQty.
  /// </summary>
  public bool[] opponentInFront;
  public bool[] opponentInRight;
  public bool[] opponentInLeft;
  public bool[] opponentColl;
  public bool[] overTakeOP;
  /// <summary>
  /// Cache of the corner speed limit per waypoint, sized by InitializeMaxSpeeds. A value of zero or
  /// below means not yet computed: GetAccel and GetBrake then call GetMaxSpeed and store the
  /// result.
  /// </summary>
  public float[] maxSpeed;
  public List<Transform> waypointsPits;
  /// <summary>
  /// Rear wing whose downforce coefficient feeds CA; GetWingDownForceCoefficient picks one if none
  /// is assigned.
  /// </summary>
  public IRDSWing wing;
  public IRDSWheel[] wheels;
  /// <summary>
  /// Counts fixedUpdate calls since the last Update; a second call within the same rendered frame
  /// sets limitar, which makes controllerAI skip its DAC pass.
  /// </summary>
  private int numEntradasPorFrame = 0;
  private bool limitar = false;
  [HideInInspector]
  public bool doingRespawn;
  /// <summary>
  /// Positive gravity magnitude taken from Physics.gravity.y when the component is created;
  /// SetGravity can replace it.
  /// </summary>
  private float gravity = -Physics.gravity.y;
  /// <summary>
  /// Distance along the track, compared between cars in checkOpponentState to get the gap to each
  /// opponent.
  /// </summary>
  public float myDistance;
  /// <summary>
  /// Stuck timer and its threshold in seconds: CheckDirection counts slow time in resetTimer1 and
  /// flags the car stuck once it passes resetTime1.
  /// </summary>
  private float resetTimer1;
  private float resetTime1 = 1;
  private float angleSteer;
  private float maxSpeedPit;
  private bool justOnceTimeStart;
  private bool endRace;
  private bool overrideMaxSpeed;
  private Transform myTransform;
  /// <summary>
  /// Lateral offset step recomputed each physics step in GeneralCalculations from speed, so slower
  /// cars shift sideways in bigger steps.
  /// </summary>
  private float overtakeOffsetIncrement;
  /// <summary>
  /// Invisible cube made by CreatePitsStopCarUpObject that tyreChange moves under the car and
  /// raises as a jack during a pit stop.
  /// </summary>
  private GameObject carup;
  /// <summary>
  /// Ride height factor and lift coefficient used to build CA. With a drivetrain they are
  /// overwritten in CalculateAreodynamicsContributionParameters; with external physics Start
  /// reshapes h, so set them before Start runs.
  /// </summary>
  private float h = 0.2f;
  private float cl = 0.3f;
  /// <summary>
  /// Lowest wheel b[2] coefficient found by GetFriction, or the value given to
  /// SetTyreWearExternalPhysics.
  /// </summary>
  private float tyreWear;
  private Vector3 lastVelocity = Vector3.zero;
  /// <summary>
  /// Per-step change in body velocity, scaled and divided by gravity in fixedUpdate; controllerAI
  /// cuts throttle when its magnitude passes the average friction coefficient.
  /// </summary>
  private Vector2 totalGForce = Vector2.zero;
  /// <summary>
  /// Set by GetFriction when any wheel's slip plus angle magnitude exceeds 1; controllerAI then
  /// cuts throttle.
  /// </summary>
  private bool tireSlipAngle;
  /// <summary>
  /// Stuck state: Stucked means reversing out under UnstuckCar; justUnstucked means the short hold
  /// on full brake that follows.
  /// </summary>
  private bool Stucked;
  private bool justUnstucked;
  private bool opponentToOvertake;
  private int opponentsQty;
  private float targetAngleS;
  /// <summary>
  /// Total downforce coefficient h * cl + 4 * wingca, used in the drag term d.
  /// </summary>
  private float CA;
  private float inputTorque;
  /// <summary>
  /// Largest wheel steering angle in degrees; normalises the drift counter-steer and turns the
  /// collision probes by the current steering angle.
  /// </summary>
  private float maxSteerLock;
  /// <summary>
  /// Child transform at the centre of the car's bounds created by carSize; opponent and obstacle
  /// distances are measured in its space.
  /// </summary>
  private Transform center;
  /// <summary>
  /// Child placed at the front axle by IRDSWheelsCenter; getTargetPoint measures the steering
  /// target from it.
  /// </summary>
  private GameObject wheelsCenter;
  private float mass;
  /// <summary>
  /// Control points for the pit-lane spline built in getWaypointsPits and sampled by Interp.
  /// </summary>
  private Vector3[] pts;
  private IRDSWPManager waypointscharged;
  private IRDSCarControllInput carInputs;
  private IRDSDrivetrain drivetrain;
  private float halfCarWidth;
  private float halfCarDepth;

  public bool respawn = true;
  public bool respawnAtWP = true;
  public float resetTime = 1;
  public bool chargeFuel = true;
  public bool changeFrontTires = true;
  public bool changeRearTires = true;
  public float backToLineIncrement = 0.01f;
  public bool pitsAutopilot = true;
  public float pitsTime = 15f;

  private float currentSpeedSqr;
  /// <summary>
  /// Drag per unit mass in the braking model: with friction deceleration c and drag d times speed
  /// squared, slowing from v to w takes ln((c + d·v²) / (c + d·w²)) / (2d) of distance, as used in
  /// GetBrake and both collision filters.
  /// </summary>
  private float d;
  private float wingca;
  /// <summary>
  /// mu is the cornering friction coefficient used by GetMaxSpeed; c is the braking deceleration,
  /// traction times gravity, capped at tireBrakeForce with internal physics. GeneralCalculations
  /// refreshes both every step.
  /// </summary>
  private float mu, c;
  /// <summary>
  /// Four lateral offsets, each owned by one filter: overtaking, side-by-side opponents, track
  /// edges and getting back on line. Their weighted sum moves the steering target; each steps back
  /// toward zero by backToLineIncrement when its trigger is gone.
  /// </summary>
  private float overtakeOffsetX;
  private float oppSideCollisionOffsetX;
  private float trackSidesOffsetX;
  private float offTrackOffsetX;
  /// <summary>
  /// Pit-stop clock advanced by tyreChange; reset while the car is away from its stall and when a
  /// human car leaves the stall trigger.
  /// </summary>
  private float timerTyreChange = 0;
  private float brake;
  public float throttle;
  private float steering;
  private float startTime;
  public float fastestLapTime;
  private float totalTime;
  public int firstWaypointSpdRest;
  public int lastWaypointSpdRest;
  public float spdLimit;
  public bool driveThroughPits;
  public bool threeWideStyle;
  /// <summary>
  /// Time each opponent was last flagged as a car to pass; checkOpponentState compares the time
  /// since then with 2 seconds.
  /// </summary>
  public float[] lastOvertakeTime;
  /// <summary>
  /// Two-entry friction summary from GetFriction, as the comment in Start names it: [0] the lowest
  /// non-zero peak coefficient over the wheels, [1] the average total coefficient.
  /// </summary>
  private float[] kFriction;
  /// <summary>
  /// Time the car has spent flipped, or stopped when alwaysRespawn is on; a respawn runs once it
  /// passes resetTime.
  /// </summary>
  public float resetTimer;
  /// <summary>
  /// Tracked obstacles; entries leave in OnTriggerExit and, once destroyed, in CheckObstacleState.
  /// obstaclesInRange is rebuilt from this list on every GetObstacleAvoidance call.
  /// </summary>
  public List<IRDSObstacle> obstacleVars = new List<IRDSObstacle>();
  public List<IRDSobstaclesInRange> obstaclesInRange = new List<IRDSobstaclesInRange>(); 
  /// <summary>
  /// Per-opponent working values from checkOpponentState: gap ahead (negative behind), apparent
  /// width, speed, lateral offset and the lateral distance used for side avoidance.
  /// </summary>
  private float[] frontDistance;
  private float[] width;
  private float[] oppSpeed;
  private float[] radius;
  private float[] sidedist;
  private float[] catchdist;
  private bool wrongWay;
  /// <summary>
  /// An opponent whose playerNumber is 0 becomes the DAC reference car in GetOpponents.
  /// </summary>
  public int playerNumber = -1;
  /// <summary>
  /// Brake force per unit mass computed by GetFriction; it caps c and sets the brake limits in the
  /// braking code.
  /// </summary>
  public float tireBrakeForce;

  public float CW;
  /// <summary>
  /// Set by GetFriction when any wheel's slip plus angle magnitude exceeds 0.3; getSteer then
  /// raises its steering gain.
  /// </summary>
  public bool tireSlipRatio;
  /// <summary>
  /// False during the first GetFriction call, which derives friction from tyre coefficients; Start
  /// sets it, so later calls read each wheel's friction values.
  /// </summary>
  private bool doitOnce = false;

  public delegate void OnPositionChanged();
  public delegate void OnRaceEnd();
  public delegate void OnRaceEndParameter(IRDSCarControllerAI sender);
  public delegate void OnRaceStart();
  public delegate void OnRespawn();
  public delegate void OnUnStucked();
  public delegate void OnUnstuck();
  [Obsolete("Moved this to IRDSNavigateTWaypoints class", true)]
  public delegate void OnWrongWay(bool wrongWay);

  /// <summary>
  /// Raised from Update at the race start, on finish, after each respawn attempt, when the car is
  /// found stuck, when it is released from stuck, and from TriggerOnPositionChanged.
  /// </summary>
  public event OnRaceStart onRaceStart;
  public event OnRaceEnd onRaceEnd;
  public event OnRespawn onRespawn;
  public event OnUnstuck onUnstuck;
  public event OnUnStucked onUnStucked;
  public event OnPositionChanged onPositionChanged;

  /// <summary>
  /// Runs one tick of a pit stop and returns true while work remains. With internal physics, fuel
  /// is added while chargeFuel is set and the tank is below capacity, and tyreChange advances the
  /// tyre timer; when both are done, alreadyPit is set and the body released. With external physics
  /// the result is always true, so such a stop ends only through FinishPitting.
  /// </summary>
  public bool pitting()
  {
            bool res = false;
            if (chargeFuel)
            {
                if (isExternalCarPhysics || drivetrain.fuelTankBody.mass < fuelTankCapacity)
                {
                    res = !fuelLoad();
                }
                else
                {
                    res = false;
                }
            }
            else
            {
                res = false;
            }
            // tyreChange runs on every tick, even after fuelling has finished, and overrides the
            // fuel result only while it is unfinished; with external physics the short-circuit
            // skips it.
            res = (isExternalCarPhysics || !tyreChange()) ? true : res;
            // alreadyPit marks the stop done, which stops SteeringCalculation and StartPitting
            // from calling this again.
            alreadyPit = !res;
            if (alreadyPit)
            {
                myBody.constraints = RigidbodyConstraints.None;
                carInputs.SetCenterOfMass();
            }
            return res;
  }
  /// <summary>
  /// Ends a running stop from outside; StartPitting's loop then exits because alreadyPit is set.
  /// </summary>
  public void FinishPitting()
  {
     if(isPitting)
     {
        alreadyPit = true;
        myBody.constraints = RigidbodyConstraints.None;
        carInputs.SetCenterOfMass();
     }
  }
  public void SetTargetGearExtarnelPhysics(int valor)
  {
    carInputs.targetGearExtarnelPhysics = valor;
  }
   /// <summary>
   /// Driver aids for a car with carPilot set: each lets the AI write steering, throttle or brake.
   /// fixedUpdate copies them to carInputs.auto1 to auto3 every step.
   /// </summary>
   public bool autoSteering = false, autoThrottle = false, autoBrake = false;

    /// <summary>
    /// Handlers for IRDSNavigateTWaypoints events, attached in OnEnable and detached in OnDisable.
    /// </summary>
    private void WrongWay(bool newWrongWay)
    {
        wrongWay = newWrongWay;
    }

    private void OnOverrideMaxSpeed(bool _override)
    {
        overrideMaxSpeed = _override;
    }

    /// <summary>
    /// Standings position; DoDac compares it with the reference car's, and nitro is withheld while
    /// it equals 1.
    /// </summary>
    public int racePosition = 0;
    public int myGridPosition = 0;
    public bool copTargetBehind = false;
    public bool copHitBrakes = false;

    /// <summary>
    /// Cleared on every GetOpponentsAvoidance call; Start consults it once to pick a sub-track.
    /// </summary>
    public bool copPatrolMode = false;
    /// <summary>
    /// Car being chased. opponentOvertake resets it to null and copTargetDist to 0 each time it
    /// runs; while set, SteeringCalculation follows a breadcrumb trail toward it or, within lock-on
    /// distance, steers straight at it.
    /// </summary>
    public IRDSCarControllerAI copCurrentTarget = null;
    /// <summary>
    /// Compared in SteeringCalculation with copLockOnDistance, which Awake squares.
    /// </summary>
    public float copTargetDist = 0;
    /// <summary>
    /// Helper transform placed at the oldest trail point; SteeringCalculation uses its space to
    /// drop points the car has reached, and OnDestroy destroys it.
    /// </summary>
    public Transform currentTrail;
    public float copAgressivenessMultiplier = 1f;
    public float copBrakeRange = 10f;
    public float copPatrolSpeed = 27f;
    public float copLockOnDistance = 5f;
    

    public float raceStartTime;
    public float checkPointTimer = 50f;
    public float checkPointTimeLeft;
    public int currentCheckPoint;
    public float lastManStandingTimeLeft;
    public float speedTrapPoints;
    public bool haveTheFlag;
    public GameObject flag;
    /// <summary>
    /// Breadcrumbs of the chased car's pose, a new one each time it moves more than 5 units from
    /// the last, consumed from the front.
    /// </summary>
    public List<IRDSCarControllerAI.IRDSCopTrails> copTrail = new List<IRDSCarControllerAI.IRDSCopTrails>();

    public enum SubTrackChooseModes { Randomly, Fastest, Shortest, Fastest_and_Shortest, All };
    public SubTrackChooseModes subTrackChoosedMode = SubTrackChooseModes.Fastest;
    /// <summary>
    /// Dynamic difficulty: when on, DoDac retunes braking and cornering each step from the gap to
    /// the reference car. Start turns it off when no reference car was found.
    /// </summary>
    public bool enableDAC = false;
    /// <summary>
    /// Desired gap to the reference car; a non-negative value applies the far-gap boost while this
    /// car's racePosition is at or after the reference car's, a negative one while it is at or
    /// before.
    /// </summary>
    public float targetDistanceFromPlayer = 15f;
    public bool alwaysRespawn = false;
    public float minAgressivenesOnBrakeDAC = 0.5f;
    public float maxAgressivenesOnBrakeDAC = 1.0f;
    public float minCorneringSpeedFactorDAC = 1.0f;
    public float maxCorneringSpeedFactorDAC = 2.0f;
    public float CorneringSpeedFactorDAC = 1f;
    /// <summary>
    /// Index of the reference car among the other cars counted in GetOpponents; -1 means none.
    /// </summary>
    public int player1IndexDAC = -1;
    public float targetDistanceFromPlayerThreshold = 25f;
    /// <summary>
    /// Fraction of the current gear's speed at which the AI shifts up, e.g. 0.95 of 40 is 38.
    /// </summary>
    public float shiftUpFactor = 0.95f;
    public float respawnSpeed = 15f;
    public float jumpThrottleTimer = 0;
    public bool wasJumping;
    /// <summary>
    /// Base look-ahead distance that GetLookahead adds regardless of speed.
    /// </summary>
    public float LookAheadConst = 10;
    public bool overrideNitroInput = false;
    /// <summary>
    /// Throttle multipliers: this one off track, the next for jumpThrottleTime seconds after
    /// landing from a jump.
    /// </summary>
    public float offTrackThrottleMulpilier = 1f;
    public float jumpThrottleMulpilier = 1f;
    public float jumpThrottleTime = 0.5f;
    public float respawnHeight = 0.5f;
    public float captureTheFlagHitStrength = 1f;

    /// <summary>
    /// Copy of autoBrake taken in Start; Update forces autoBrake on during the countdown and
    /// restores this value when the race starts.
    /// </summary>
    public bool originalAutoBrake = false;
    /// <summary>
    /// When set, another physics package moves the car: gear changes go through
    /// targetGearExtarnelPhysics, and friction and aero values come from the ExternalPhysics
    /// setters.
    /// </summary>
    public bool isExternalCarPhysics = false;

    /// <summary>
    /// Rolling start: the car starts in gear 2 and keeps driving before canRace; Start hands even
    /// the player's car to the AI until the race starts.
    /// </summary>
    public bool rollingStart = true;
    /// <summary>
    /// Pit state: isPitting while a stop is in progress, alreadyPit once it is finished.
    /// </summary>
    public bool alreadyPit = false;
    public bool isPitting = false;
    public float lookAheadDistance = 0;
    public Texture2D myIcon;
    public bool ignoreBankedAngle;
    public string carNumber;
    public float timeStartRace;

    [Obsolete("Not used anymore, Access this field directly from IRDSDrivetrain class", true)]
    public float GetMaxRpms()
    {
      if(drivetrain)
      {
        return drivetrain.maxRPM;
      }
      else
      {
        return 1;
      }
      
    }

   /// <summary>
   /// Drops all four lateral offsets so the next target point sits on the racing line.
   /// </summary>
   public void ResetOvertakeOffsets()
   {
      overtakeOffsetX = 0;
      oppSideCollisionOffsetX = 0;
      trackSidesOffsetX = 0;
      offTrackOffsetX = 0;
   }

   /// <summary>
   /// Steering gain that climbs by 0.01 per getSteer call up to 2 while tyres slip past the ratio
   /// limit and falls back to 1 otherwise.
   /// </summary>
   private float steerF = 1;

   [Obsolete("Laps can't be modified externally, there is a property Lap on IRDSNavigateTWaypoints if you need to access that info", true)]
   public void SetLap(int lap)
   {

   }

   [Obsolete("Not used anymore, there is a property called MyPit that should be used instead", true)]
   public int GetMyPit()
   {
      return MyPit;
   }

   [Obsolete("Not used anymore, there is a property called Lap on IRDSNavigateTWaypoints that should be used instead", true)]
   public int GetLap()
   {
    return 0;
   }
   
   [Obsolete("Not used anymore, there is a property called Position that should be used instead", true)]
   public float GetPosition()
   {
    return Position;
   }

   public void SetPosition(float position)
   {
      Position = position;
   }

   [Obsolete("Not used anymore, there is a property called ellapsedTime that should be used instead", true)]
   public float GetEllapsedTime()
   {
    return EllapsedTime;
   }
   public string GetEllapsedTimeString()
   {
     return timeFormat(EllapsedTime);
   }

   /// <summary>
   /// Time since raceStartTime while racing; after the finish the stored totalTime.
   /// </summary>
   public float GetCurrentTotalRaceTime()
   {
     return endRace ? totalTime : (Time.time - raceStartTime);
   }

   public string GetCurrentTotalRaceTimeString()
   {
     return timeFormat(endRace ? totalTime : Time.time - raceStartTime);
   }

   public float GetTotalTime()
   {
    return totalTime;
   }

   public string GetTotalTimeString()
   {
     return timeFormat(totalTime);
   }

   public float GetCurrentLapTime()
   {
      // Live lap time until the finish, then the last EllapsedTime value.
      return !endRace ? Time.time - startTime : EllapsedTime;
   }

   public string GetCurrentLapTimeString()
   {
     return timeFormat(!endRace ? Time.time - startTime : EllapsedTime);
   }

   public void SetTotalTime(float time)
   {
     totalTime = time;
   }

   public float GetStartTime()
   {
    return startTime;
   }

   public string GetStartTimeString()
   {
    return timeFormat(startTime);
   }

   public IRDSWheel[] GetIRDSWheels()
   {
    return wheels;
   }

   [Obsolete("Not used anymore, this have a reference to IRDSNavigateTWaypoints, access it directly from that class instacnce instead", true)]
   public int GetCurrentWaypoint()
   {
    return NavigateTWaypoints.currentWaypoint;
   }

   [Obsolete("Not used anymore, this have a reference to IRDSNavigateTWaypoints, access it directly from that class instacnce instead", true)]
   public int GetCurrentWaypointS()
   {
    return NavigateTWaypoints.currentWaypointS;
   }

   public int CurrentWaypoint
   {
      get
      {
        return NavigateTWaypoints.currentWaypoint;
      }
   }

   public int CurrentWaypointS
   {
      get
      {
        return NavigateTWaypoints.currentWaypointS;
      }
   }

   /// <summary>
   /// Cached limit at currentWaypoint; an entry not yet computed reads as 0.
   /// </summary>
   public float GetMaxSpeed()
   {
    return maxSpeed[NavigateTWaypoints.currentWaypoint];
   }

   public float GetMaxSpeedEspec(int i)
   {
    return maxSpeed[i];
   }

   public bool GetEndRace()
   {
    return endRace;
   }

   public void SetEndRace(bool flag)
   {
      endRace = flag;
   }

   public Transform GetCenter()
   {
    return center;
   }

   public float GetCarDepth()
   {
    return carDepth;
   }

   public float GetCarWidth()
   {
    return carWidth;
   }

   public float GetCarSpeed()
   {
    return carInputs.GetCarSpeed();
   }

   public float GetTopSpeed()
   {
    return carInputs.GetTopSpeed();
   }

   public IRDSCarControllInput GetCarInputs()
   {
    return carInputs;
   }

   /// <summary>
   /// Object name without the suffix Unity adds to instantiated copies.
   /// </summary>
   public string GetCarName()
   {
    return myTransform.name.Replace("(Clone)", "");
   }

   public string GetDriverName()
   {
    return driverName;
   }

   public void SetUnstuckTime(float time)
   {
    resetTime1 = time;
   }

   public void SetRespawnTimer(float time)
   {
    resetTime = time;
   }

   /// <summary>
   /// Sets both the lap timer and the race timer origin, so call it when the race clock starts.
   /// </summary>
   public void SetStartTime(float time)
   {
    startTime = time;
    raceStartTime = time;
   }

   public float GetFastestLapTime()
   {
    return fastestLapTime;
   }

   public string GetFastestLapTimeString()
   {
    return timeFormat(fastestLapTime);
   }

   public float GetAggressivenessOnBrake()
   {
    return AggressivenessOnBrake;
   }

   public void SetAggressivenessOnBrake(float aggressivenessOnBrake)
   {
    AggressivenessOnBrake = aggressivenessOnBrake;
   }

   public float GetSpeedSteeringFactor()
   {
    return speedSteeringFactor;
   }

   public void SetSpeedSteeringFactor(float speedSteeringFac)
   {
    speedSteeringFactor = speedSteeringFac;
   }

   public float GetLookahead_factor()
   {
    return LOOKAHEAD_FACTOR;
   }

   public void SetLookahead_factor(float Lookahead_factor)
   {
    LOOKAHEAD_FACTOR = Lookahead_factor;
   }

   public float GetCorneringSpeedFactor()
   {
    return CorneringSpeedFactor;
   }

   public void SetCorneringSpeedFactor(float corneringSpeedFactor)
   {
    CorneringSpeedFactor = corneringSpeedFactor;
   }

   public float GetMaxDriftAngle()
   {
    return maxDriftAngle;
   }

   public void SetMaxDriftAngle(float maxDriftAng)
   {
    maxDriftAngle = maxDriftAng;
   }

   public float GetSteeringDriftFactor()
   {
    return steeringDriftFactor;
   }

   public void SetSteeringDriftFactor(float steeringDriftFac)
   {
    steeringDriftFactor = steeringDriftFac;
   }

   public float GetCollisionSideFactor()
   {
    return collisionSideFactor;
   }

   public void SetCollisionSideFactor(float collisionSideFac)
   {
    collisionSideFactor = collisionSideFac;
   }

   public float GetOvertakeFactor()
   {
    return overtakeFactor;
   }

   public void SetOvertakeFactor(float overtakeFac)
   {
    overtakeFactor = overtakeFac;
   }

   public float GetOvertakeSpeedDiference()
   {
    return overtakeSpeedDiference;
   }

   public void SetOvertakeSpeedDiference(float overtakeSpeedDif)
   {
    overtakeSpeedDiference = overtakeSpeedDif;
   }

   public float GetHumanError()
   {
    return humanError;
   }

   public void SetHumanError(float humanErr)
   {
    humanError = humanErr;
   }

   public float GetOvertakeOffsetIncrementMin()
   {
    return overtakeOffsetIncrementMin;
   }

   public void SetOvertakeOffsetIncrementMin(float overtakeOffsetIncMin)
   {
    overtakeOffsetIncrementMin = overtakeOffsetIncMin;
   }

   public float GetOvertakeOffsetIncrementMax()
   {
    return overtakeOffsetIncrementMax;
   }

   public void SetOvertakeOffsetIncrementMax(float overtakeOffsetIncMax)
   {
    overtakeOffsetIncrementMax = overtakeOffsetIncMax;
   }

   public float GetShifFactor()
   {
    return shifFactor;
   }

   public void SetShifFactor(float shifFac)
   {
    shifFactor = shifFac;
   }

   public float GetFuelTankCapacity()
   {
    return fuelTankCapacity;
   }

   public void SetFuelTankCapacity(float fuelTankCap)
   {
    fuelTankCapacity = fuelTankCap;
   }

   public float GetTyrechangePorcentage()
   {
    return tyrechangePorcentage;
   }

   public void SetTyrechangePorcentage(float tyrechangePorcent)
   {
    tyrechangePorcentage = tyrechangePorcent;
   }

   public int GetOpponentsQty()
   {
    return opponentsQty;
   }

   public void SetOpponentsQty(int newOpponentsQty)
   {
    opponentsQty = newOpponentsQty;
   }

   public float GetFuelloadPorcentage()
   {
    return fuelloadPorcentage;
   }

   public void SetFuelloadPorcentage(float fuelloadPorcent)
   {
    fuelloadPorcentage = fuelloadPorcent;
   }

   public float GetFullAccelMaring()
   {
    return FullAccelMaring;
   }

   public void SetFullAccelMaring(float fullAccelMaring)
   {
    FullAccelMaring = fullAccelMaring;
   }

   public float GetFrontCollDist()
   {
    return frontCollDist;
   }

   public void SetFrontCollDist(float frontCollD)
   {
    frontCollDist = frontCollD;
   }

   public float GetBackCollDist()
   {
    return backCollDist;
   }

   public void SetBackCollDist(float backCollD)
   {
    backCollDist = backCollD;
   }

   public float GetSideMargin()
   {
    return sideMargin;
   }

   public void SetSideMargin(float sideMar)
   {
    sideMargin = sideMar;
   }

   public float GetHeightMargin()
   {
    return heightMargin;
   }

   public void SetHeightMargin(float heightMar)
   {
    heightMargin = heightMar;
   }

   public float GetLength_Margin()
   {
    return LENGTH_MARGIN;
   }

   public void SetLength_Margin(float length_margin)
   {
    LENGTH_MARGIN = length_margin;
   }

   public float GetSide_Margin()
   {
    return SIDE_MARGIN;
   }

   public void SetSide_Margin(float Side_Margin)
   {
    SIDE_MARGIN = Side_Margin;
   }

   /// <summary>
   /// Despite its name this returns nothing: it re-runs carSize, which creates another Center child
   /// each time.
   /// </summary>
   public void GetCarSize()
   {
    carSize();
   }

   /// <summary>
   /// True if any opponent is flagged for overtaking; this and the two queries below scan the flags
   /// left by the last checkOpponentState pass.
   /// </summary>
   public bool GetIsOvertaking()
   {
    foreach (bool o in overTakeOP)
    {
      if (o)
      {
        return true;
      }
    }
    return false;
   }

   public bool GetIsAvoidingOpponentSideways()
   {
    foreach (bool l in opponentInLeft)
    {
      if (l)
      {
        return true;
      }
    }
    foreach (bool r in opponentInRight)
    {
      if (r)
      {
        return true;
      }
    }
    return false;
   }

   public bool GetIsBrakingOnOpponent()
   {
    foreach (bool coll in opponentColl)
    {
      if (coll)
      {
        return true;
      }
    }
    return false;
   }

   public bool GetWrongWay()
   {
    return wrongWay;
   }

   public bool GetStucked()
   {
    return Stucked;
   }

   public void SetStucked(bool val)
   {
    Stucked = val;
   }

   public float GetDriftAngle()
   {
    return driftAngle;
   }

   public void SetMaxSteerLockExternalPhysics(float value)
   {
    maxSteerLock = value;
   }

   public float GetMaxSteerLockExternalPhysics()
   {
    return maxSteerLock;
   }

   public void SetGravity(float value)
   {
    gravity = value;
   }

   public void SetDriverName(string newName)
   {
    driverName = newName;
   }

   /// <summary>
   /// Returns a fraction, not a percentage: waypoint 50 of 200 gives 0.25.
   /// </summary>
   public float GetLapCompletionPercentage()
   {
    return NavigateTWaypoints.currentWaypointS / (float)IRDSWPManager.waypoints.Count;
   }

   /// <summary>
   /// Supplies kFriction for external physics; Start reads entries 0 and 1, so pass a two-element
   /// array before Start runs.
   /// </summary>
   public void SetFrictionExtaernalPhysics(float[] value)
   {
    kFriction = value;
   }

   /// <summary>
   /// Aero setters for external physics; Start derives CA from h, cl and wingca once, so set those
   /// before Start. CW is read every step.
   /// </summary>
   public void SetHFactorExternalPhysics(float value)
   {
    h = value;
   }

   public void SetClFactorExternalPhysics(float value)
   {
    cl = value;
   }

   public void SetCWFactorExternalPhysics(float value)
   {
    CW = value;
   }

   public void SetWingaFactorExternalPhysics(float value)
   {
    wingca = value;
   }

   public void SetTireSlipAngleExternalPhysics(bool value)
   {
    tireSlipAngle = value;
   }

   public void SetTyreWearExternalPhysics(float value)
   {
    tyreWear = value;
   }

   [Obsolete("Use now the property NavigateTWaypoints instead", true)]
   public IRDSNavigateTWaypoints GetNavigateTWaypoints()
   {
    return NavigateTWaypoints;
   }

   [Obsolete("Moved this to IRDSNavigateTWaypoints class", true)]
   public void TriggerOnLapCompleted()
   {
   }

   /// <summary>
   /// Lets outside code raise onPositionChanged.
   /// </summary>
   public void TriggerOnPositionChanged()
   {
    if (onPositionChanged != null)
    {
      onPositionChanged();
    }
   }

   public bool IsPlayer { get; set; }

   public bool OnTrack { get; protected set; }

   public float carDepth { get; protected set; }
   public float carWidth { get; protected set; }

   public float carHeight { get; protected set; }

   public float driftAngle{ get; protected set; }

   /// <summary>
   /// Lazily fetches IRDSNavigateTWaypoints from this object; the lookup is skipped while disabled
   /// or when the object is inactive, so it can return null then.
   /// </summary>
   public IRDSNavigateTWaypoints NavigateTWaypoints
   {
      get
      {
        if (inactivo)
        {
          return navigateTWaypoint;
        }
        if (navigateTWaypoint == null && gameObject && gameObject.activeInHierarchy)
        {
          navigateTWaypoint = GetComponent<IRDSNavigateTWaypoints>();
        }
        return navigateTWaypoint;
      }
   }

   /// <summary>
   /// Index in IRDSWPManager.waypointsPits of this car's stall, set by getWaypointsPits.
   /// </summary>
   public int MyPit { get; private set; }

   public float Position { get; private set; }

   public float EllapsedTime { get; private set; }

   /// <summary>
   /// Resets race state for reuse and then runs Awake and Start by hand, so components, wheel data,
   /// size and opponent lists are gathered again.
   /// </summary>
   public void Initialize()
   {
      NavigateTWaypoints.Initialize();
      myDistance = 0;
      overtakeOffsetIncrement = 0;
      tireSlipAngle = false;
      tyreWear = 0;
      inputTorque = 0;
      Stucked = false;
      justUnstucked = false;
      resetTimer1 = 0;
      angleSteer = 0;
      maxSpeedPit = 0;
      opponentToOvertake = false;
      overtakeOffsetX = 0;
      oppSideCollisionOffsetX = 0;
      trackSidesOffsetX = 0;
      offTrackOffsetX = 0;
      timerTyreChange = 0;
      startTime = 0;
      EllapsedTime = 0;
      totalTime = 0;
      OnTrack = true;
      justOnceTimeStart = false;
      endRace = false;
      overrideMaxSpeed = false;
      resetTimer = 0;
      fastestLapTime = 0;
      racePosition = 0;
      doitOnce = false;
      checkPointTimeLeft = 0;
      currentCheckPoint = 0;
      lastManStandingTimeLeft = 0;
      speedTrapPoints = 0;
      haveTheFlag = false;
      jumpThrottleTimer = 0;
      wasJumping = false;
      lastTimeWithFlag = 0;
      alreadyPit = false;
      isPitting = false;
      lookAheadDistance = 0;

      Awake();
      Start();
   }

   private void Awake()
   {
    // Turns the lock-on distance into a squared value to match copTargetDist; the default 5
    // becomes 25.
    copLockOnDistance *= copLockOnDistance;
    GetComponentsReferences();
    InitializeMaxSpeeds();
    InitializeWheels();
   }

   /// <summary>
   /// Sizes maxSpeed to the largest waypoint count among the main track and every sub-track
   /// manager, so one array serves whichever track the car is on. Without a waypoint manager the
   /// array is left as it was.
   /// </summary>
   private void InitializeMaxSpeeds()
   {
    if (waypointscharged != null)
    {
       int max = waypointscharged.waypointsSerialized.Count;
       if(IRDSMonobehaviorSingleton<IRDSManager>.Instance.mainManager.Count > 0)
       {
         for(int i = 0; i < IRDSMonobehaviorSingleton<IRDSManager>.Instance.mainManager.Count; i++)
         {
          if(IRDSMonobehaviorSingleton<IRDSManager>.Instance.mainManager[i].waypointsSerialized.Count > max)
          {
             max = IRDSMonobehaviorSingleton<IRDSManager>.Instance.mainManager[i].waypointsSerialized.Count;
          }
         }
       }
       maxSpeed = new float[max];
    }
   }

   private void InitializeWheels()
   {
     if (drivetrain)
     {
      wheels = carInputs.wheels;
      List<Transform> frontWheelsPos = new List<Transform>();
      foreach(IRDSWheel w in wheels)
      {
        if (w.wheelPosition == "FR" || w.wheelPosition == "FL")
        {
          frontWheelsPos.Add(w.transform);
        }
        // Keeps the largest steering angle above the current lock: wheels of 30, 30, 0 and 0
        // degrees give 30, and negative angles never pass the comparison against a non-negative
        // lock.
        maxSteerLock = (w.maxSteeringAngle != 0 && w.maxSteeringAngle > maxSteerLock) ? Mathf.Abs(w.maxSteeringAngle) : maxSteerLock;
        
        // With pits inactive, wear is switched off on every wheel.
        if(waypointscharged != null && !waypointscharged.pitsActive)
        {
          w.wear = false;
        }
      }
      IRDSWheelsCenter(frontWheelsPos.ToArray());
     }
   }

   /// <summary>
   /// Subscribes to the navigation events; OnDisable removes the same three handlers, so the two
   /// lists must stay in step.
   /// </summary>
   private void OnEnable()
   {
    inactivo = false;
    NavigateTWaypoints.OnWrongWay += WrongWay;
    NavigateTWaypoints.OnOverrideMaxSpeed += OnOverrideMaxSpeed;
    NavigateTWaypoints.OnPitsStop += OnPitsStop;
   }

   private void OnDisable()
   {
    inactivo = true;
    NavigateTWaypoints.OnWrongWay -= WrongWay;
    NavigateTWaypoints.OnOverrideMaxSpeed -= OnOverrideMaxSpeed;
    NavigateTWaypoints.OnPitsStop -= OnPitsStop;
   }

   /// <summary>
   /// Caches the body, statistics, drivetrain, transform, input component and waypoint manager
   /// singleton; later code reads all of them, the drivetrain only when isExternalCarPhysics is
   /// off.
   /// </summary>
   private void GetComponentsReferences()
   {
     myBody = GetComponent<Rigidbody>();
     stats = IRDSMonobehaviorSingleton<IRDSStatistics>.Instance;
     drivetrain = GetComponent<IRDSDrivetrain>();
     myTransform = transform;
     carInputs = GetComponent<IRDSCarControllInput>();
     waypointscharged = IRDSMonobehaviorSingleton<IRDSWPManager>.Instance;
   }

   public bool isNetworkCar = false;
   public float speedOverride = 0;
   public float respawnOutOfLimitMaxDistance;
   public IRDSStatistics stats;
   public float lastTimeWithFlag = 0;

   void OnDestroy()
   {
    if(currentTrail != null)
    {
      Destroy(currentTrail.gameObject);
    }
   }

   /// <summary>
   /// Runs after Awake: measures the car, wires lap events, sets the starting gear, derives mass
   /// and the braking constants mu, c and d, finds opponents and sizes their arrays, prepares pit
   /// data, and configures a human-driven car.
   /// </summary>
   private void Start()
   {    
    carSize();
    SetCheckPointInitialTimer();
    // OnLapCompleted ends the race once the lap count passes the total.
    GetComponent<IRDSNavigateTWaypoints>().OnLapCompletedValue += new IRDSNavigateTWaypoints.IntParameterDelegate(OnLapCompleted);
    if (drivetrain || isExternalCarPhysics)
    {
       if (drivetrain)
       {
        kFriction = new float[2];//maxTrac,totalTrac;

        if (!carInputs.carPilot)
        {
          carInputs.steerHelp = 0;
        }
        // Gear index 2 is the one the code drives off in, 1 the one it holds while waiting, and 0
        // the one UnstuckCar uses to back out.
        if (rollingStart)
        {
          drivetrain.gear = 2;
          drivetrain.gearWanted = 2;
        }
        else
        {
          drivetrain.gear = 1;
          drivetrain.gearWanted = 1;
        }
  
        // Mass includes the fuel tank body; with internal physics GeneralCalculations refreshes it
        // every step as fuel changes.
        mass = myBody.mass + drivetrain.fuelTank.GetComponent<Rigidbody>().mass;
        CalculateAreodynamicsContributionParameters();
       }
       else
       {
        mass = myBody.mass;
        if (rollingStart)
        {
          carInputs.targetGearExtarnelPhysics = 2;
        }
        // Same ride-height shaping as GetRideHeight applied to the preset h: 0.2 becomes 0.3, then
        // 0.0081 after two squarings, then 2·e^(−0.0243) ≈ 1.95.
        h *= 1.5f;
        h *= h;
        h *= h;
        h = 2f * Mathf.Exp(-3f * h);
        CA = h * cl + 4f*wingca;
       }
       
       GetOpponents();
       // No car with playerNumber 0 was found, so DAC has no reference car.
       if (player1IndexDAC == -1)
       {
        enableDAC = false;
       }
  
       // opponentsQty becomes the manager's car count minus one here, replacing the count from
       // GetOpponents.
       UpdateOppQuantity();
       SetPitsStopSettings();
       // Starts the back-to-line offset at the car's current lateral position, so the first
       // steering target is where the car stands.
       offTrackOffsetX = IRDSWPManager.waypoints[navigateTWaypoint.currentWaypointS].InverseTransformPoint(myTransform.position).x;
       // Human-driven car with a drivetrain: manual gearbox, engine started, ABS on with its slip
       // limit capped at 0.45, and an automatic clutch.
       if (!carInputs.carPilot &&  drivetrain)
       {
        drivetrain.automatic = false;
        carInputs.startEngine = true;
        carInputs.absEnable = true;
        if (carInputs.ABSSlip > 0.45f)
        {
          carInputs.ABSSlip = 0.45f;
        }
        drivetrain.automaticClucth = true;
       }
       // From now on GetFriction reads each wheel's friction values instead of deriving them from
       // tyre coefficients.
       doitOnce = true;
       // Human drivers without auto throttle get the unscaled peak coefficient;
       // GeneralCalculations replaces mu on the first physics step in any case.
       if(carInputs.carPilot && !autoThrottle)
       {
         mu = kFriction[0];
       }
       else
       {
        mu = kFriction[0] * CorneringSpeedFactor;
       }
       // c is gravity times the average traction, capped by the brake force; d adds downforce load
       // to drag per unit mass. Both are recomputed in GeneralCalculations.
       c = kFriction[1] * gravity;
       if(drivetrain != null && tireBrakeForce < c)
       {
        c = tireBrakeForce;
       }
       d = (CA*kFriction[1] + CW) / mass;
       if (carInputs.carPilot)
       {
        IsPlayer = true;
       }
       // A rolling start puts even the player's car under AI control; Update gives it back when
       // canRace first turns true.
       if (rollingStart)
       {
         carInputs.carPilot = false;
       }
     }
     // Sub-tracks exist: a patrolling AI or auto-steered car picks one now; UpdateEllapsedTime
     // picks again later.
     if (IRDSMonobehaviorSingleton<IRDSManager>.Instance.mainManager.Count != 0)
     {
      if (!carInputs.GetCarPilot() || autoSteering)
      {
        if (copPatrolMode)
        {
          SubTrackChoose();
        }
      }
    }
    
    originalAutoBrake = autoBrake;
             cochePhoton = GetComponent<CochePhoton>();
  }

  /// <summary>
  /// Order matters: the ride height needs the wheels, CA needs h, cl and wingca from the calls
  /// before it, and CW comes from the resistance component.
  /// </summary>
  private void CalculateAreodynamicsContributionParameters()
  {
    GetFriction();

    h = GetRideHeight();
    
    wingca = GetWingDownForceCoefficient();
    cl = GetWingsLiftCoefficient();

    CA = CalculateTotalDownForceCoefficient();
    CW = GetAerodynamicResistanceCoefficient();
  }

  /// <summary>
  /// Needs an IRDSAerodynamicResistance on the object; its z coefficient is the drag term, NaN
  /// becoming 0.
  /// </summary>
  private float GetAerodynamicResistanceCoefficient()
  {
    float cw = GetComponent<IRDSAerodynamicResistance>().coefficients.z;

    if (float.IsNaN(cw))
    {
      cw = 0;
    }

    return cw;
  }

  /// <summary>
  /// NaN falls back to 0.01 and an exact zero to 1, so the drag term d always carries some
  /// downforce contribution.
  /// </summary>
  private float CalculateTotalDownForceCoefficient()
  {
    float ca = h * cl + 4f * wingca;

    if (float.IsNaN(ca))
    {
      ca = 0.01f;
    }
    if (ca == 0)
    {
      ca = 1f;
    }

    return ca;
  }
  /// <summary>
  /// Absolute sum of the lift coefficients of every wing in the hierarchy.
  /// </summary>
  private float GetWingsLiftCoefficient()
  {
    float c = 0;

    foreach (var w in GetComponentsInChildren<IRDSWing>())
    {
      c += w.liftCoefficient;
    }

    return Mathf.Abs(c);
  }

  /// <summary>
  /// Maps total suspension travel to a factor that falls off fast: four wheels of 0.05 sum to 0.2
  /// and give about 1.95, four of 0.2 sum to 0.8 and give about 0.004.
  /// </summary>
  private float GetRideHeight()
  {
    float r = 0;

    foreach (var w in wheels)
    {
      r += w.suspensionTravel;
    }

    r *= 1.5f;
    r *= r;
    r *= r;
    r = 2f * Mathf.Exp(-3f * r);

    return r;
  }

  /// <summary>
  /// Uses the assigned wing, else takes each child wing behind the car's origin (local z below 0);
  /// with several, the last one found wins and is kept in wing.
  /// </summary>
  private float GetWingDownForceCoefficient()
  {
    float r;

    if(wing)
    {
      r = wing.GetDownforceCoefficient();
    }  
    else
    {
      r = 0;
      foreach (var w in GetComponentsInChildren<IRDSWing>())
      {
        if (myTransform.InverseTransformPoint(w.transform.position).z < 0)
        {
          wing = w;
          r = wing.GetDownforceCoefficient();
        }
      }
    }

    return r;
  }

  /// <summary>
  /// In checkpoint mode the first timer comes from the manager's checkPointStartTime.
  /// </summary>
  private void SetCheckPointInitialTimer()
  {
    if (IRDSMonobehaviorSingleton<IRDSManager>.Instance.raceModes == IRDSManager.RaceModes.CheckPoints)
    {
      checkPointTimer = IRDSMonobehaviorSingleton<IRDSManager>.Instance.checkPointStartTime;
    }
  }
    
  private void SetCopModeSettings()
  {
      if(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.activateCopMode){

        CreateCopTargetTrail();
        if(IRDSMonobehaviorSingleton<IRDSManager>.Instance.raceModes == IRDSManager.RaceModes.CaptureTheFlag)
        {
          copPatrolSpeed = float.MaxValue;
        }

      }
  }

  private void CreateCopTargetTrail()
  {
    if (currentTrail == null)
     {
      currentTrail = new GameObject().transform;
      currentTrail.name = this.name + "_TargetTrail";
      currentTrail.parent = IRDSMonobehaviorSingleton<IRDSManager>.Instance.transform;
     }
  }

   /// <summary>
   /// With pits active, builds this car's pit line (network cars skip it and keep MyPit as it is)
   /// and the lift cube; without pits fuel is not consumed.
   /// </summary>
   private void SetPitsStopSettings()
   {
      if (waypointscharged.pitsActive)
      {
        if (!isNetworkCar)
        {
          getWaypointsPits();
        }
        CreatePitsStopCarUpObject();
      }
      else
      {
        if (drivetrain)
        {
          drivetrain.fuelConsume = false;
        }
      }
   }

   /// <summary>
   /// The lift is an invisible cube sized to the car's footprint, collider off until a stop; its
   /// collider height is 2.5 wheel radii, or half the car height with external physics. The name
   /// carries the instance id so each car's lift is distinct.
   /// </summary>
   private void CreatePitsStopCarUpObject()
   {
      carup = GameObject.CreatePrimitive(PrimitiveType.Cube);
      BoxCollider bpars = carup.GetComponent<BoxCollider>();
      bpars.enabled = false;
      if(isExternalCarPhysics)
      {
        bpars.size = new Vector3(carWidth, carHeight/2, carDepth);
      }
      else
      {
        bpars.size = new Vector3(carWidth, wheels[0].radius * 2.5f, carDepth);
      }
      
      carup.transform.position = Vector3.zero;
      carup.GetComponent<Renderer>().enabled = false;
      carup.transform.name = myTransform.GetInstanceID().ToString() + " " + myTransform.name + "MyPitLift";
      carup.transform.localPosition = new Vector3(0, 1, 0);

      if (IRDSMonobehaviorSingleton<IRDSManager>.Instance != null)
      {
         carup.transform.parent = IRDSMonobehaviorSingleton<IRDSManager>.Instance.transform;
      }
   }

   /// <summary>
   /// Per rendered frame: resets the fixed-step counter, holds a human car on the brakes in gear 1
   /// before the start, performs the one-time race start, and until the start lets some AI cars
   /// wiggle their steering.
   /// </summary>
   private void Update()
   {
    numEntradasPorFrame = 0;
    if (Time.timeScale != 0)
    {
       if (drivetrain || isExternalCarPhysics)
       {
        // Only a player car without throttle or steering aids is held here; AI cars are held in
        // controllerAI.
        if (IsPlayer && carInputs.carPilot && !autoThrottle && !autoSteering && !IRDSStatistics.canRace)
        {
          autoBrake = true;
          if (!isExternalCarPhysics)
          {
            if (drivetrain.gear != 1)
            {
              drivetrain.gearWanted = 1;
              drivetrain.gear = 1;
            }   
          }else if(carInputs.targetGearExtarnelPhysics != 1)
          {
            carInputs.targetGearExtarnelPhysics = 1;
          }
          carInputs.handbrake = 1;
          carInputs.brake = 1;
        }
        // Runs once, on the first frame canRace is true: gives control back to a player, restores
        // autoBrake, clears timers and brakes, and puts non-rolling cars that the AI drives, that
        // use auto throttle or an automatic gearbox into gear 2.
        if (IRDSStatistics.canRace && !justOnceTimeStart)
        {
          if (IsPlayer && !endRace)
          {
              carInputs.carPilot = true;
          }
          autoBrake = originalAutoBrake;
          justOnceTimeStart = true;
          carInputs.handbrake = 0;
          resetTimer = 0;
          resetTimer1 = 0;
          carInputs.brake = 0;
          carInputs.setThrottleInput(1);
          speedOverride = 0;
          if (!carInputs.GetCarPilot() || autoThrottle || (drivetrain && drivetrain.automatic))
          {
            if (!isExternalCarPhysics)
            {
              if (!rollingStart)
              {
                drivetrain.gearWanted = 2;
                drivetrain.gear = 2;
              }
            }
            else
            {
              if (!rollingStart)
              {
                carInputs.targetGearExtarnelPhysics = 2;
              }
            }
          }
          if(onRaceStart != null)
          {
            onRaceStart();
          }
        }
        else
        {
          // Before the start, a car whose cochePhoton config has bEsUnCocheDeLaIA set steers
          // toward a random value re-picked every 0.5 to 1.2 seconds. controllerAI clamps steering
          // and writes it to carInputs for AI cars, and SteeringCalculation only replaces it once
          // IRDSStatistics.GetCanRace() is true.
          if (cochePhoton.miConfigKart != null)
          {
            if (cochePhoton.miConfigKart.miColisionesCoche.bEsUnCocheDeLaIA)
            {
              if (!IRDSStatistics.canRace)
              {
                if (tiempoHacerElTontoEnStart < Time.time)
                {
                  // Drawing from ±1.5 and clamping to ±1 sends a third of the draws to full lock.
                  nuevoSteering = UnityEngine.Random.Range(-1.5f, 1.5f);
                  nuevoSteering = Mathf.Clamp(nuevoSteering, -1.0f, 1.0f);
                  tiempoHacerElTontoEnStart = Time.time;
                  tiempoHacerElTontoEnStart += UnityEngine.Random.Range(0.5f, 1.2f);
                }
                // Moves 2·deltaTime of the way each frame, about 3 percent at 60 frames per
                // second.
                steering = Mathf.Lerp(steering, nuevoSteering, Time.deltaTime * 2.0f);
              }
            }
          }
        }
      }
    }
   }

    private float tiempoHacerElTontoEnStart = 0;
    private float nuevoSteering = 0;
    /// <summary>
    /// Set while controllerAI forces carInputs.auto1 on; fixedUpdate then stops overwriting auto1
    /// from autoBrake.
    /// </summary>
    bool overrideAutoBrake = false;

    private void FixedUpdate() {
      fixedUpdate();
   }

   /// <summary>
   /// Opponent ranking from the last controllerAI pass that computed one.
   /// </summary>
   int[] oOld;

   /// <summary>
   /// Physics step: copies driver aids, updates on-track state, look-ahead, friction and braking
   /// constants, estimated g-forces and drift angle, checks for a flipped car, and then runs
   /// controllerAI for AI-driven or assisted cars.
   /// </summary>
   private void fixedUpdate() {
    // A second fixed step before the next Update means several physics steps in one frame; limitar
    // then makes controllerAI skip its DAC pass.
    if(numEntradasPorFrame >= 1)
    {
      limitar = true;
    }
    else
    {
      limitar = false;
    }
    numEntradasPorFrame ++;
    if(!overrideAutoBrake)
    {
      carInputs.auto1 = autoBrake;
    }
    carInputs.overrideBrake = autoBrake;
    carInputs.auto2 = autoSteering;
    carInputs.auto3 = autoThrottle;
    VerifyOnTrack();
    lookAheadDistance = GetLookahead();
    if (drivetrain || isExternalCarPhysics)
    {
       if (!isExternalCarPhysics)
       {
        GetFriction();
       }
       GeneralCalculations();
  
       Vector3 velocity = carInputs.bodyVelocity;
       // Lerp from 0 with t = 10·fixedDeltaTime, so at a 0.02 step each component is 0.2 times the
       // velocity change, then divided by gravity.
       totalGForce.x = Mathf.Lerp(0, velocity.x - lastVelocity.x, Time.fixedDeltaTime * 10f);
       totalGForce.y = Mathf.Lerp(0, velocity.z - lastVelocity.z, Time.fixedDeltaTime * 10f);
       totalGForce /= gravity;
       if (float.IsNaN(totalGForce.x))
       {
        totalGForce.x = 0;
       }
       if (float.IsNaN(totalGForce.y))
       {
        totalGForce.y = 0;
       }
  
       lastVelocity = velocity;
       if (respawn)
       {
          Check_If_Car_Is_Flipped();
       }
  
      // Drift angle is refreshed only above 7 speed units; below that the last value is kept.
      if (velocity.magnitude > 7f)
      {
        driftAngle = Mathf.Atan2(velocity.x, velocity.z) * Mathf.Rad2Deg;
      }
      // Network cars never run the AI; otherwise it runs for AI cars and for player cars with any
      // aid on.
      if (!carInputs.carPilot || autoBrake || autoSteering || autoThrottle)
      {
        if(!isNetworkCar)
        {
          if(!isExternalCarPhysics)
          {
            // Restarts a stalled engine unless the brake aid is on.
            if (!drivetrain.engineStarted && drivetrain.rpm < 10f && !autoBrake)
            {
              carInputs.startEngine = true;
            }
          }
          // Passes false when this is a repeated physics step within one frame.
          controllerAI(!limitar);
        }
      }   
    }
  }

  public void SetCopSettings(bool enable)
  {
    copAgressivenessMultiplier = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.agresivenessMultiplier;
    copBrakeRange = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.copBrakeRange;
    copPatrolSpeed = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.copPatrolSpeed;
    copLockOnDistance = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.copLockOnDistance;
  }

  /// <summary>
  /// Copies the start type from the level settings; a rolling start also launches the body forward
  /// and caps speed through speedOverride until Update clears it at the start. Returns false when
  /// no level settings exist.
  /// </summary>
  public bool SetRollingStartSettings()
  {
    if(IRDSMonobehaviorSingleton <IRDSLevelLoadVariables>.Instance != null)
    { 
      if (IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.raceStartType == IRDSLevelLoadVariables.RaceStartType.Rolling)
      {
        rollingStart = true;
        myBody.velocity = myTransform.forward * IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.rollingStartInitialSpeed;
        speedOverride = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.rollingStartSpeedRestriction;
      }
      else
      {
        rollingStart = false;
      }
      return true;
    }
    return false;
  }

  /// <summary>
  /// Copies respawn, damage, fuel and nitro settings from the level; nitro fuel is emptied unless
  /// nitro is enabled both in general and for players.
  /// </summary>
  public bool SetGeneralSettings()
  {
    if(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance != null)
    {
       overrideNitroInput = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.overrideNitroInputPlayer;
       respawnHeight = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.respawnHeight;
       respawnOutOfLimitMaxDistance = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.respawnOutOfLimitMaxDistance;
       captureTheFlagHitStrength = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.captureTheFlagHitStrength;
       SetRespawnTimer(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.respawnTime);
       SetUnstuckTime(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.unstuckTime);
       respawnAtWP = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.respawnAtWP;
       respawn = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.respwanActive;
       alwaysRespawn = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.alwaysRespawnPlayers;
       respawnSpeed = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.respawnSpeed;
       if(!isExternalCarPhysics)
       {
        carInputs.CarDamage.disableDamage = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.disableDamage;
        carInputs.Drivetrain.fuelConsumptionMultiplier = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.fuelComsumptionMultiplier;
        if (!IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.activateNitro || !IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.activateNitroForPlayers)
        {
          carInputs.Drivetrain.nitroFuel = 0;
        }
       }
       return true;
    }
    return false;
  }

  /// <summary>
  /// Applies a player's name and driver aids; the gearbox settings are skipped with external
  /// physics. Returns false when no level settings exist.
  /// </summary>
  public bool SetPlayerSettings(IRDSPlayerSettings settings)
  {
    if(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance != null)
    {
       driverName = settings.playerName;
       pitsAutopilot = settings.pitsAutoPilot;
       autoBrake = settings.autoBrake;
       autoSteering = settings.autoSteering;
       autoThrottle = settings.autoThrottle;
       if(!isExternalCarPhysics)
       {
        carInputs.Drivetrain.automatic = settings.automaticGearShifting;
        carInputs.Drivetrain.automaticClucth = settings.automaticClutch;
       }
       return true;
    }
    return false;
  }

  /// <summary>
  /// Removes this car from every opponent's list so they stop reacting to it, and moves it and all
  /// children to the manager's DNF layer.
  /// </summary>
  void MakeMeInvisible()
  {
    for (int i = 0; i < OpponentsVar.Count; i++)
    {
        OpponentsVar[i].OpponentsVar.Remove(this);
    }
    this.gameObject.layer = waypointscharged.dnfLayer;
    Transform[] children = this.gameObject.GetComponentsInChildren<Transform>();
    foreach (Transform c in children)
    {
      c.gameObject.layer = waypointscharged.dnfLayer;
    }
  }
  
  /// <summary>
  /// Finishes this car immediately. Setting the static IRDSStatistics.canRace to false affects
  /// every car, which then brakes in controllerAI unless it uses a rolling start.
  /// </summary>
  public void EndRaceForced()
  {
    endRace = true;
    IRDSStatistics.canRace = false;
    cochePhoton.finCarrera = true;
    if (!isExternalCarPhysics)
    {
      drivetrain.automaticClucth = true;
      drivetrain.automatic = false;
      carInputs.soundController.raceEnded = true;
    }
    // Finished cars move to a separate layer when the manager asks for it.
    if(waypointscharged.dnfCarsOnOtherLayer)
    {
      MakeMeInvisible();
    }
    IRDSStatistics.ForceStandingsUpdate();
    if (onRaceEnd != null)
    {
      onRaceEnd();
    }
    if(onRanceEndParameter != null)
    {
      onRanceEndParameter(this);
    }
  }

  /// <summary>
  /// Maps the gap to the reference car to dacMul, then interpolates: larger dacMul means gentler
  /// braking (toward the minimum) and faster cornering (toward the maximum). Mathf.Lerp clamps t,
  /// so values outside 0 to 1 act as the ends.
  /// </summary>
  private void DoDac()
  {
    float dacMul = 0;
    if (frontDistance[player1IndexDAC] >= targetDistanceFromPlayer
      && (racePosition >= OpponentsVar[player1IndexDAC].racePosition && targetDistanceFromPlayer >= 0 
        || racePosition <= OpponentsVar[player1IndexDAC].racePosition && targetDistanceFromPlayer < 0))
    {
      // Far enough ahead with the standings test passing: with target 15, threshold 25 and gap 40,
      // dacMul is 0.5 + 25/50 = 1, giving the minimum braking factor and the maximum cornering
      // factor.
      dacMul = 0.5f+((frontDistance[player1IndexDAC]-targetDistanceFromPlayer)/(targetDistanceFromPlayerThreshold*2f));
    }
    else if (frontDistance[player1IndexDAC] < targetDistanceFromPlayer)
    {
      // Closer than the target: gap 5 gives 0.5 − 10/50 = 0.3, so with the default ranges braking
      // becomes 0.85 and cornering 1.3.
      dacMul = 0.5f-Mathf.Abs(((frontDistance[player1IndexDAC]-targetDistanceFromPlayer)/(targetDistanceFromPlayerThreshold*2f)));
    }
    else if (NavigateTWaypoints.Lap < OpponentsVar[player1IndexDAC].NavigateTWaypoints.Lap)
    {
      // A lap behind the reference car, with neither gap case met, gets the full boost.
      dacMul = 1;
    }
    AggressivenessOnBrake = Mathf.Lerp(maxAgressivenesOnBrakeDAC, minAgressivenesOnBrakeDAC, dacMul);
    CorneringSpeedFactorDAC = Mathf.Lerp(minCorneringSpeedFactorDAC, maxCorneringSpeedFactorDAC,dacMul);
  }

  /// <summary>
  /// Sets steering. In the pit lane it follows pit waypoints, shifts the target into the stall near
  /// MyPit, runs the stop and sets maxSpeedPit; on track it follows waypoints or a chase target and
  /// adds drift counter-steer.
  /// </summary>
  private void SteeringCalculation(int[] o)
  {
    if (NavigateTWaypoints.onPits)
    {
      OnTrack = true;
      float Skew = 0;
      float SkewP = 0;
      Vector3 Point = IRDSWPManager.waypointsPits[NavigateTWaypoints.currentWaypointPit].position;
      int c = Mathf.Clamp(NavigateTWaypoints.currentWaypointPit - 1, 0, IRDSWPManager.waypointsPits.Count - 1);
      Vector3 Prev = IRDSWPManager.waypointsPits[c].position;
      // CondA holds from pitStopSector waypoints before the stall to twice that after it, unless
      // the car only drives through.
      bool CondA = !driveThroughPits && NavigateTWaypoints.currentWaypointPit + IRDSWPManager.pitStopSector >= MyPit && !(NavigateTWaypoints.currentWaypointPit > MyPit + IRDSWPManager.pitStopSector * 2);
      if (CondA)
      {
        // The sideways shift into the stall follows a sine: with sector 4 and MyPit 20, waypoint
        // 18 gets 0.71 of pitoffset, 20 the full offset, 22 0.71 again, and from 24 on the clamp
        // gives 0.
        Skew = IRDSWPManager.pitoffset *
        Mathf.Clamp01(Mathf.Sin
        (((Mathf.PI / 2f) * ((NavigateTWaypoints.currentWaypointPit - (MyPit - IRDSWPManager.pitStopSector)) / (float)IRDSWPManager.pitStopSector))));
        
        SkewP = IRDSWPManager.pitoffset *
        Mathf.Clamp01(Mathf.Sin
        (((Mathf.PI / 2f) * ((c - (MyPit - IRDSWPManager.pitStopSector)) / (float)IRDSWPManager.pitStopSector))));
        Point += (
          IRDSWPManager.waypointsPits[NavigateTWaypoints.currentWaypointPit].transform.right
        )
        * Skew;
        Prev += (
        IRDSWPManager.waypointsPits[NavigateTWaypoints.currentWaypointPit].transform.right
        ) * SkewP;
      }

      float steerT = getSteer(Point, Prev, o, true, CondA);
      angleSteer = steerT;
      steering = angleSteer;

      float pitspeed = GetCarSpeed();
      float contolPitSpeed = pitspeed > maxSpeedPit ? pitspeed : maxSpeedPit;
      // Past the stall waypoint (the car lies ahead of it in its local z) on a stopping visit.
      if (!driveThroughPits && NavigateTWaypoints.currentWaypointPit >= MyPit && IRDSWPManager.waypointsPits[MyPit].InverseTransformPoint(myTransform.position).z > 0)
      {
        if (!alreadyPit)
        {
          // A stop starts once the car is within 3 degrees of the stall's orientation, or is
          // already pitting, or its track waypoint is beyond MyPit; each call to pitting then
          // advances the stop one tick.
          if (Quaternion.Angle(myTransform.localRotation, IRDSWPManager.waypointsPits[MyPit].localRotation) < 3 || isPitting || NavigateTWaypoints.currentWaypointS > MyPit)
          {
            // While the stop runs, the pit speed limit is 0 and stuck detection is reset.
            if (pitting())
            {
              isPitting = true;
              maxSpeedPit = 0;
              resetTimer1 = 0;
              Stucked = false;
            }
          }
        }
        else
        {
          // Leaving the stall: the curvature limit over 1.5, or an ease toward pitMaxSpeed when
          // overridden; a value already above pitMaxSpeed is kept as is.
          isPitting = false;
          if (!overrideMaxSpeed)
          {
            maxSpeedPit = GetMaxSpeed(NavigateTWaypoints.currentWaypointPit, IRDSWPManager.radiusPit[NavigateTWaypoints.currentWaypointPit], ref IRDSWPManager.waypointsPits) / 1.5f;
          }
          else
          {
            maxSpeedPit = Mathf.Lerp(contolPitSpeed, IRDSWPManager.pitMaxSpeed, Time.deltaTime);
          }
          maxSpeedPit = maxSpeedPit > IRDSWPManager.pitMaxSpeed ? maxSpeedPit : Mathf.Lerp(maxSpeedPit, IRDSWPManager.pitMaxSpeed, Time.deltaTime);
        }

      }
      else
      {
        // Away from the stall the tyre timer is cleared; in the sector before it the limit is the
        // curvature speed over 1.5 or, when overridden, an ease toward the lower of 8 and half
        // pitMaxSpeed.
        timerTyreChange = 0;
        if (!driveThroughPits && NavigateTWaypoints.currentWaypointPit + IRDSWPManager.pitStopSector >= MyPit && NavigateTWaypoints.currentWaypointPit <= MyPit)
        {
          if (!overrideMaxSpeed)
          {
            maxSpeedPit = GetMaxSpeed(NavigateTWaypoints.currentWaypointPit, IRDSWPManager.radiusPit[NavigateTWaypoints.currentWaypointPit], ref IRDSWPManager.waypointsPits) / 1.5f;
          }
          else
          {
            maxSpeedPit = Mathf.Lerp(contolPitSpeed, Mathf.Min(8, IRDSWPManager.pitMaxSpeed / 2f), Time.deltaTime);
          }
        }
        else
        {
          if (!overrideMaxSpeed)
          {
            // Elsewhere in the lane the curvature limit over 1.1, or a slow ease toward
            // pitMaxSpeed at a hundredth of deltaTime.
            maxSpeedPit = GetMaxSpeed(NavigateTWaypoints.currentWaypointPit, IRDSWPManager.radiusPit[NavigateTWaypoints.currentWaypointPit], ref IRDSWPManager.waypointsPits) / 1.1f;
          }
          else
          {
            maxSpeedPit = Mathf.Lerp(contolPitSpeed, IRDSWPManager.pitMaxSpeed, Time.deltaTime * 0.01f);
          }
          maxSpeedPit = maxSpeedPit > IRDSWPManager.pitMaxSpeed ? maxSpeedPit : Mathf.Lerp(contolPitSpeed, IRDSWPManager.pitMaxSpeed, Time.deltaTime * 0.01f);
        }
      }
      // In the pit lane every track offset fades by half of deltaTime per call, about 1 percent at
      // 0.02, so the car rejoins the line smoothly afterwards.
      overtakeOffsetX = Mathf.Lerp(overtakeOffsetX, 0f, Time.deltaTime * 0.5f);
      oppSideCollisionOffsetX = Mathf.Lerp(oppSideCollisionOffsetX, 0f, Time.deltaTime * 0.5f);
      trackSidesOffsetX = Mathf.Lerp(trackSidesOffsetX, 0f, Time.deltaTime * 0.5f);
      offTrackOffsetX = Mathf.Lerp(offTrackOffsetX, 0f, Time.deltaTime * 0.5f);
    }
    else
    {
      if (!carInputs.carPilot || autoSteering)
      {
        // Until GetCanRace is true, steering is left unchanged here.
        if(!IRDSStatistics.GetCanRace())
        {
          return;
        }
        float steerT = 0;
        // No chase target: steer at the waypoint blended with the previous steering waypoint, with
        // all offsets applied.
        if(copCurrentTarget == null)
        {
          copTrail.Clear();
          copCurrentTarget = null;
          steerT = getSteer(navigateTWaypoint.waypoints[navigateTWaypoint.currentWaypoint].position, navigateTWaypoint.waypoints[navigateTWaypoint.previousWaypointSteer].position, o, true, false);
        }
        else
        {
          if(copTargetDist > copLockOnDistance)
          {
            // First trail point: records the target's pose, and its speed only when it steers
            // harder than 0.2, else no limit.
            if(copTrail.Count <= 1)
            {
              copTrail.Add(new IRDSCopTrails(copCurrentTarget.transform.position, copCurrentTarget.transform.rotation, Mathf.Abs(copCurrentTarget.steering) > 0.2f ? copCurrentTarget.GetCarSpeed() : float.MaxValue));
              steerT = getSteer(copTrail[0].position, o, false);
              oppSideCollisionOffsetX = 0;
              trackSidesOffsetX = 0;
              offTrackOffsetX = 0;              
            }
            else
            {
              // Adds a breadcrumb when the target is more than 5 units (squared 25) from the last
              // one; offsets are zeroed so the car follows the trail exactly.
              if ((copTrail[copTrail.Count - 1].position - copCurrentTarget.transform.position).sqrMagnitude > 25f)
              {
                copTrail.Add(new IRDSCopTrails(copCurrentTarget.transform.position, copCurrentTarget.transform.rotation, Mathf.Abs(copCurrentTarget.steering) > 0.2f ? copCurrentTarget.GetCarSpeed() : float.MaxValue));
              }
              oppSideCollisionOffsetX = 0;
              trackSidesOffsetX = 0;
              offTrackOffsetX = 0;
              // Steers between the two oldest breadcrumbs; the oldest is dropped once the car's
              // centre is less than lookAheadDistance behind it in its local frame.
              steerT = getSteer(copTrail[1].position, copTrail[0].position, o, false, false);
              currentTrail.position = copTrail[0].position;
              currentTrail.rotation = copTrail[0].rotation;
              if (currentTrail.InverseTransformPoint(center.transform.position).z > -lookAheadDistance)
              {
                copTrail.Remove(copTrail[0]);
            
              }
              
            }
          }else if(copTargetDist <= copLockOnDistance)
          {
            // Within lock-on range: steer straight at the target and drop the trail.
            steerT = getSteer(copCurrentTarget.transform.position, o, false);
            oppSideCollisionOffsetX = 0;
            trackSidesOffsetX = 0;
            offTrackOffsetX = 0;
            copTrail.Clear();
          }
          
        }
        angleSteer = steerT;
        // Counter-steer: a drift angle of 10 with a 30-degree lock and factor 0.5 adds 0.17, then
        // the sum is clamped to ±1.
        angleSteer = Mathf.Clamp(angleSteer + Mathf.Clamp(driftAngle / maxSteerLock, -1.0f, 1.0f) * steeringDriftFactor, -1.0f, 1.0f);
        steering = angleSteer;
      }
    }
  }

  /// <summary>
  /// Per physics step AI driver: optional DAC, opponent and obstacle ranking, stuck handling,
  /// throttle from GetAccel, brake from GetBrake filtered for opponents and obstacles, grip and
  /// jump throttle cuts, gear shifting, steering, start and finish holds, and finally writing the
  /// outputs this car may control.
  /// </summary>
  private void controllerAI(bool hacerloPorOptimizacion = true)
  {
    if (enableDAC && !endRace && hacerloPorOptimizacion)
    {
      DoDac();
    }
    else if(hacerloPorOptimizacion)
    {
      if(CorneringSpeedFactorDAC != 1.0f)
      CorneringSpeedFactorDAC = 1f;
    }
    // o holds three opponent indices or -1: [0] nearest in the collision path, [1] nearest
    // alongside, [2] best to overtake.
    int[] o = null;
    if (hacerloPorOptimizacion)
    {
      o = GetOpponentsAvoidance();
      GetObstacleAvoidance();
      oOld = o;
    }
    else
    {
      // With hacerloPorOptimizacion false, the ranking is redone only when an earlier one exists;
      // otherwise o stays null.
      if(oOld != null)
      {
        oOld = GetOpponentsAvoidance();
        GetObstacleAvoidance();
      }
      o = oOld;
    }
    // && binds tighter than ||, so this runs for AI cars and for player cars with both throttle
    // and brake aids.
    if (!carInputs.carPilot || autoThrottle && autoBrake)
    {
      CheckDirection(o);
    }
    if (!Stucked)
    {
      inputTorque = Mathf.Clamp01(GetAccel());
      // A full request becomes 2 so inputTorque stays above a throttle already at 1 and the ramp
      // below keeps raising instead of cutting.
      if (inputTorque == 1)
      {
        inputTorque ++;
      }
      if (inputTorque > throttle)
      {
              // Throttle rises at 1/0.2 = 5 per second on track and 1 per second in pits, and
              // falls at 100 per second, which releases it within one step.
              throttle += Time.fixedDeltaTime / (NavigateTWaypoints.onPits ? 1f : 0.2f);
      }
      else {
          throttle -= Time.fixedDeltaTime / 0.01f;
      }
      // Brake chain: GetBrake's corner braking, raised by collisionPreventBrakeFilter for the car
      // ahead, then by GetObstacleCollisionPrevent.
      float outBrake = GetObstacleCollisionPrevent(collisionPreventBrakeFilter(GetBrake(), o));
      brake = Mathf.Clamp01(outBrake);

      // G-force above the average of peak and total traction, at speed over 2, means grip is
      // exceeded, so throttle is cut.
      if (totalGForce.magnitude > ((kFriction[0] + kFriction[1]) / 2) && carInputs.GetCarSpeed() > 2)
      {
        throttle -= Time.fixedDeltaTime / driftingThrotleFactor;
      }

      if (tireSlipAngle)
      {
        throttle -= Time.fixedDeltaTime / driftingThrotleFactor;
      }

      if(!OnTrack)
      {
        throttle *= offTrackThrottleMulpilier;
      }

      // Airborne during the race stamps the time; after landing, throttle is scaled by
      // jumpThrottleMulpilier until jumpThrottleTime has passed.
      if(!carInputs.GetOnGround() && IRDSStatistics.GetCanRace())
      {
        jumpThrottleTimer = Time.time;
        wasJumping = true;
      }
      else
      {
        if(wasJumping)
        {
          if( Time.time - jumpThrottleTimer < jumpThrottleTime)
          {
           throttle *= jumpThrottleMulpilier;
          }
          else
          {
            wasJumping = false;
          }
        }
      }
      // The cuts above can push throttle out of 0 to 1, hence the clamp.
      throttle = Mathf.Clamp01(throttle);

          // Cambio de marchas de la IA
          if (IRDSStatistics.canRace || rollingStart)
          {
            // Only AI-driven cars shift here; player cars use their own gearbox or its automatic
            // mode.
            if ( !carInputs.carPilot )
            {
              if (!isExternalCarPhysics)
              {
                // Shift up at shiftUpFactor of the gear's speed, never from gear 0 or the top
                // gear, and not within ShiftSpeed seconds of the last shift.
                if (carInputs.GetCarSpeed() >= drivetrain.gearSpeed[drivetrain.gear] * shiftUpFactor && drivetrain.gear != 0 && drivetrain.gear < drivetrain.gearRatios.Length - 1 && Time.time - drivetrain.lastTimeShifted > drivetrain.ShiftSpeed)
                {
                  carInputs.shiftUp();
                }
                else
                {
                  // Verifica si la velocidad de nuestro auto es menor o igual a la velocidad de cambio de este engrane por shifFactor o si la velocidad de nuestro auto es menor o igual a la velocidad del engrane por 0.4f
                  int currentGear = drivetrain.gear;
                  if (((carInputs.inputTorque < drivetrain.maxThrottleToShiftDown && carInputs.GetCarSpeed() <= drivetrain.gearSpeed[currentGear] * shifFactor) || carInputs.GetCarSpeed() <= drivetrain.gearSpeed[currentGear] * 0.4f) && drivetrain.gear >= 1)
                  {
                    // Steps down while speed is still below shifFactor of the next gear's speed,
                    // stopping at gear 2: gear speeds 35 and 50 at indices 3 and 4 with factor 0.4
                    // and speed 15 stop at 3, because 15 is above 14.
                    for (; carInputs.GetCarSpeed() <= drivetrain.gearSpeed[currentGear] * shifFactor && currentGear > 2; currentGear--) { }
                    if (Time.time - drivetrain.lastTimeShifted > drivetrain.ShiftSpeed)
                    {
                      drivetrain.changeGearToTarget(currentGear, drivetrain.ShiftSpeed);
                    }

                  }
                }
              }
              else
              {
                // External physics uses the same thresholds on gearSpeedsExternalCarPhysics and
                // changes targetGearExtarnelPhysics at once, without a cooldown.
                if (carInputs.targetGearExtarnelPhysics <= carInputs.gearSpeedsExternalCarPhysics.Length - 1)
                {
                  if (carInputs.GetCarSpeed() >= carInputs.gearSpeedsExternalCarPhysics[carInputs.targetGearExtarnelPhysics] * shiftUpFactor && carInputs.targetGearExtarnelPhysics != 0 && carInputs.targetGearExtarnelPhysics < carInputs.gearRatiosLengthExternalPhysics - 1)
                  {
                    carInputs.targetGearExtarnelPhysics++;
                  }
                  else
                  {
                    int currentGear = carInputs.targetGearExtarnelPhysics;
                    if (carInputs.GetCarSpeed() <= carInputs.gearSpeedsExternalCarPhysics[currentGear] * shifFactor && carInputs.targetGearExtarnelPhysics > 2)
                    {
                      for (; carInputs.GetCarSpeed() <= carInputs.gearSpeedsExternalCarPhysics[currentGear] * shifFactor && currentGear > 2; currentGear--) { }
                      carInputs.targetGearExtarnelPhysics = currentGear;

                    }
                  }
                }
              }
            }
          }
        // Skipped while stuck, since UnstuckCar keeps the wheels straight.
        SteeringCalculation(o);
      }
    // Released from stuck: full brake, no throttle or steering for resetTime1/1.5 seconds (0.67 s
    // for 1), then gear 2 and normal driving.
    if (justUnstucked)
    {
      resetTimer1 += Time.deltaTime;
      throttle = 0;
      brake = 1;
      steering = 0;
      if (resetTimer1 > resetTime1 / 1.5f)
      {
        justUnstucked = false;
        Stucked = false;
        resetTimer1 = 0;
        brake = 0;
        if (!isExternalCarPhysics)
        {
          drivetrain.gear = 2;
          drivetrain.gearWanted = 2;
        }
        else
        {
          carInputs.targetGearExtarnelPhysics = 2;
        }
      }
    }
    else
    {
      steering = Mathf.Clamp(steering, -1f, 1f);
    }
    // Before the start without rolling start, or after the finish when the manager does not close
    // the race, the car is held in gear 1 with full brake; throttle is zeroed only after the
    // finish.
    if ((!IRDSStatistics.canRace && !rollingStart) ||((!waypointscharged.AutoClose && endRace) && !rollingStart))
    {
      if (!waypointscharged.AutoClose && endRace)
      {
        throttle = 0;
      }
      brake = 1;
      if (!isExternalCarPhysics)
      {
        drivetrain.gear = 1;
        drivetrain.gearWanted = 1;
      }
      else
      {
        carInputs.targetGearExtarnelPhysics = 1;
      }
      resetTimer1 = 0;
      Stucked = false;
    }
    // AI cars write all three inputs; player cars receive only the channels their aids cover.
    if (!carInputs.carPilot)
    {
      carInputs.inputSteer = steering;
      carInputs.brake = brake;
      carInputs.inputTorque = throttle;
    }
    else
    {
      if (autoSteering)
      {
        carInputs.inputSteer = steering;
      }
      if (autoBrake)
      {
        carInputs.brake = brake;
      }
      if (autoThrottle)
      {
        if (autoBrake)
        {
          carInputs.inputTorque = throttle;
        }
        else if(isExternalCarPhysics)
        {
          carInputs.inputTorque = throttle;
        }
        else
        {
          // Auto throttle without auto brake: the AI throttle applies only while the player
          // presses neither pedal.
          float b = carInputs.PlayerControls.Car.Brake;
          float t = carInputs.PlayerControls.Car.Throttle;
          if(carInputs.PlayerControls.controlType == IRDSPlayerControls.ControlType.Analogue)
          {
            t = carInputs.PlayerControls.Car.ThrottleInput;
          }
          carInputs.inputTorque = ((t == 0 && b == 0) ? throttle : 0.0f);
          if (IRDSStatistics.canRace || rollingStart)
          {
            // In gear 0 with an automatic gearbox the player's pedals pass through, the brake
            // taking the AI throttle when no pedal is pressed; carInputs.auto1 is forced on
            // meanwhile and released on leaving gear 0.
            if (drivetrain.automatic && drivetrain.gear == 0)
            {
              carInputs.inputTorque = t;
              carInputs.brake = ((t == 0 && b == 0) ? throttle : b);
              if (!originalAutoBrake && !carInputs.auto1)
              {
                carInputs.auto1 = true;
                overrideAutoBrake = true;
              }
            }
            else
            {
              if(!originalAutoBrake && carInputs.auto1)
              {
                carInputs.auto1 = false;
                overrideAutoBrake = false;
              }
            }
            // Near standstill in gear 0 or 1 with the AI asking for throttle, an automatic gearbox
            // is put into gear 2.
            if (drivetrain.automatic && drivetrain.gear <= 1)
            {
              if (((t == 0 && b == 0) ? throttle : 0.0f) > 0 && carInputs.GetCarSpeed() < 1)
              {
                drivetrain.gear = 2;
                drivetrain.gearWanted = 2;
              }
            }
          }
        }
      }
    }
    // Nitro fires for AI cars at full throttle during the race when not leading, unless nitro
    // input is overridden.
    if (!overrideNitroInput)
    {
      if (!carInputs.carPilot && throttle >= 1 && IRDSStatistics.canRace && racePosition != 1)
      {
        carInputs.activateNitro = true;
      }
      else
      {
        carInputs.activateNitro = false;
      }
    }
  }

  /// <summary>
  /// Navigation's pit-stop event starts the stop coroutine.
  /// </summary>
  private void OnPitsStop()
  {
    StartCoroutine(StartPitting());
  }

  /// <summary>
  /// Ticks pitting once per frame until it reports done or alreadyPit is set, then moves the stall
  /// trigger's collider 50 units down so it no longer fires.
  /// </summary>
  IEnumerator StartPitting()
  {
    isPitting = true;
    while (isPitting)
    {
      if (!alreadyPit && pitting())
      {
        yield return null;
      }
      else
      {
        isPitting = false;
        BoxCollider bCC = (IRDSWPManager.waypointsPits[MyPit]).gameObject.GetComponent<BoxCollider>();
        bCC.center = new Vector3(0, -50, 0);
      }
    }
  }

  /// <summary>
  /// Obstacles may carry their component on the collider or on its root; either is removed from the
  /// tracked list. A human car leaving its stall trigger restarts the tyre timer.
  /// </summary>
  void OnTriggerExit(Collider other)
  {
    if(!enabled)
    {
      return;
    }
    if ((other.CompareTag("obstacle")) || (other.CompareTag("flag")))
    {
        IRDSObstacle oo = other.transform.GetComponent<IRDSObstacle>();
        if (oo == null)
        {
         oo = other.transform.root.GetComponent<IRDSObstacle>();
        }
        obstacleVars.Remove(oo);
    }
    if (waypointscharged.pitsActive && carInputs.carPilot && !autoSteering && !autoThrottle && other.name == IRDSWPManager.waypointsPits[MyPit].gameObject.name)
    {
        timerTyreChange = 0;
    }
  }

  /// <summary>
  /// One breadcrumb of the chased car: pose and the speed recorded there, float.MaxValue meaning no
  /// limit.
  /// </summary>
  public struct IRDSCopTrails
  {
    public Vector3 position;
    public Quaternion rotation;
    public float speed;

    public IRDSCopTrails(Vector3 pos, Quaternion rot, float spd) {
      this.position = pos;
      this.speed = spd;
      this.rotation = rot;
    }
  }

  /// <summary>
  /// Stuck handling. Normally counts time below speed 1 and, after resetTime1, marks the car stuck
  /// and starts reversing. While stuck it keeps reversing until the timer passes resetTime1 at
  /// speed above 5, or 3·resetTime1 in any case; with 1 s, 3 s at most.
  /// </summary>
  private void CheckDirection(int[] o)
  {
    if (Stucked && !justUnstucked && !doingRespawn)
    {
      if ((resetTimer1 > resetTime1 && carInputs.GetCarSpeed() > 5) || resetTimer1 > resetTime1 * 3)
      {
        resetTimer1 = 0;
        Stucked = false;
        if (!isExternalCarPhysics)
        {
          drivetrain.gearWanted = 2;
        }
        else
        {
          carInputs.targetGearExtarnelPhysics = 2;
        }
        justUnstucked = true;
        steering = 0;
        if(onUnStucked != null)
        {
            onUnStucked();
        }
      }
      else
      {
        UnstuckCar(o);
      }
    }
    else
    {
      if (carInputs.GetCarSpeed() < 1f && !justUnstucked)
      {
        resetTimer1 += Time.deltaTime;
      }
      else if (!justUnstucked)
      {
        resetTimer1 = 0;
      }
      // A respawn in progress suppresses stuck detection.
      if (resetTimer1 > resetTime1 && !justUnstucked && !doingRespawn)
      {
        resetTimer1 = 0;
        Stucked = true;
        UnstuckCar(o);
        if(onUnstuck  != null)
        {
          onUnstuck();
        }
      }
    }
  }

  /// <summary>
  /// Reversing manoeuvre: gear 0, straight wheels, full throttle, no brake; also advances the stuck
  /// timer that CheckDirection reads.
  /// </summary>
  private void UnstuckCar(int[] o)
  {
    steering = 0;
    
    if (!isExternalCarPhysics)
    {
      if (drivetrain.gear != 0)
      {
        drivetrain.gearWanted = 0;
      }
    }
    else
    {
      if (carInputs.targetGearExtarnelPhysics != 0)
      {
        carInputs.targetGearExtarnelPhysics = 0;
      }
    }
    throttle = 1f;
    inputTorque = 1f;
    brake = 0;
    resetTimer1 += Time.deltaTime;
  }

  /// <summary>
  /// Corner speed limit at waypoint i: the banked-curve formula sqrt(R·g·(tan θ + μ)/(1 − μ·tan
  /// θ)), capped by sqrt(g·radiusHill). R 50, g 9.81 and μ 1 give about 22.1 flat and 26.5 at 10
  /// degrees of bank. NaN results, such as when μ·tan θ exceeds 1, mean no limit.
  /// </summary>
  public float GetMaxSpeed(int i, float Radius, ref List<Transform> Waypoints, ref float[] bankedAngle)
  {
    if (i >= 0 && i < Waypoints.Count)
    {
      float Hill = 0;
      Hill = Mathf.Sqrt(gravity * navigateTWaypoint.radiusHill[i]);
      if (float.IsNaN(Hill))
      {
        Hill = float.MaxValue;
      }
      float Bank = 0;
      if(bankedAngle != null && i < bankedAngle.Length)
      {
        Bank = bankedAngle[i];
      }
      else
      {
        // Without a bank table the waypoint's own z rotation is used; 355 degrees works like −5
        // because tan repeats every 180 degrees.
        Bank = Waypoints[i].localEulerAngles.z;
      }
      if (float.IsNaN(Radius))
      {
        return float.MaxValue;
      }

      float bankRad = Bank * Mathf.Deg2Rad;
      float flat = Mathf.Sqrt(Radius * gravity * ((Mathf.Tan(bankRad) + mu) / (1 - mu * Mathf.Tan(bankRad))));
        if (float.IsNaN(flat))
      {
        flat = float.MaxValue;
      }
      return Mathf.Min(Hill, flat);
    }
    return float.MaxValue;
  }

  /// <summary>
  /// Same limit without banking, sqrt(R·g·μ), still capped by the hill term; used for pit waypoints
  /// and the GetAccel fallback.
  /// </summary>
  public float GetMaxSpeed(int i, float Radius, ref List<Transform> Waypoints)
  {
    if (i >= 0 && i < Waypoints.Count)
    {
      float Hill = 0;
      Hill = Mathf.Sqrt(gravity * navigateTWaypoint.radiusHill[i]);
      if (float.IsNaN(Hill))
      {
        Hill = float.MaxValue;
      }
      float Bank = 0;
      if (float.IsNaN(Radius))
      {
        return float.MaxValue;
      }

      float bankRad = Bank * Mathf.Deg2Rad;
      float flat = Mathf.Sqrt(Radius * gravity * ((Mathf.Tan(bankRad) + mu) / (1 - mu * Mathf.Tan(bankRad))));
      if (float.IsNaN(flat))
      {
        flat = float.MaxValue;
      }

      return Mathf.Min(Hill, flat);
    }
    return float.MaxValue;
  }

  /*
  GetAccel:
      This function calculates accelaration for the AI based on her surrounding factors.
  */
  float GetAccel()
  {
    // Returns a throttle request from 0 to 1 by comparing current speed with the limit maxAmpli.
    float maxAmpli = 0;
    float targetSpeedMargin;
    float currentSpeedMargin;
    // In the pit lane the limit is the next pit waypoint's curvature speed over 1.1, wrapping to
    // index 1; during a stop or an override it is maxSpeedPit.
    if (navigateTWaypoint.onPits)
    {
      int pit = navigateTWaypoint.currentWaypointPit;
      if (navigateTWaypoint.currentWaypointPit + 1 < IRDSWPManager.waypointsPits.Count)
      {
        pit = navigateTWaypoint.currentWaypointPit + 1;
        maxAmpli = GetMaxSpeed(pit, IRDSWPManager.radiusPit[pit], ref IRDSWPManager.waypointsPits) / 1.1f;
      }
      else
      {
        pit = 1;
        maxAmpli = GetMaxSpeed(pit, IRDSWPManager.radiusPit[pit], ref IRDSWPManager.waypointsPits) / 1.1f;
      }
      if (overrideMaxSpeed || isPitting)
      {
        maxAmpli = maxSpeedPit;
      }
    }
    else
    {
      // On track, the cached limit times the DAC cornering factor; an uncomputed entry is filled
      // without that factor.
      maxAmpli = maxSpeed[navigateTWaypoint.currentWaypointS] * CorneringSpeedFactorDAC;
      if (maxAmpli <= 0)
      {
        maxAmpli = maxSpeed[navigateTWaypoint.currentWaypointS] = GetMaxSpeed(navigateTWaypoint.currentWaypointS, navigateTWaypoint.radius[navigateTWaypoint.currentWaypointS], ref navigateTWaypoint.waypoints);
      }
    }
    // A positive speedOverride, such as a rolling-start cap, lowers the limit.
    if (speedOverride > 0 && speedOverride < maxAmpli)
    {
      maxAmpli = speedOverride;
    }
    // With margin 2 and limit 30: speed 20 gives 8 plus noise, clamped to full throttle; 27.5
    // gives 0.5 plus noise; above 28 the request is 0.
    targetSpeedMargin = Mathf.Clamp(carInputs.GetCarSpeed() + FullAccelMaring, 0, float.MaxValue);
    currentSpeedMargin = Mathf.Clamp(maxAmpli - FullAccelMaring, 0, float.MaxValue);

    if (maxAmpli > targetSpeedMargin)
    {
      return Mathf.Clamp01(((maxAmpli - targetSpeedMargin)) + UnityEngine.Random.Range(0, humanError));
    }
    else if (carInputs.GetCarSpeed() > currentSpeedMargin && maxAmpli != 0)
    {
      return 0;
    }
    else if (maxAmpli == 0)
    {
      return 0;
    }
    else
    {
      return Mathf.Clamp01((1f - maxAmpli / carInputs.GetCarSpeed()) + UnityEngine.Random.Range(-humanError, humanError));
    }
  }

  /// <summary>
  /// Returns a brake value for what lies ahead. It walks waypoints forward from the car until one
  /// lies beyond the stopping distance, and brakes when slowing to that waypoint's limit needs at
  /// least the distance left.
  /// </summary>
  float GetBrake()
  {
    if (carInputs.GetCarSpeed() == 0)
    {
      carInputs.SetCarSpeed(1f);
    }
    float targetSpeed = 0;
    float speedDist;
    float stoppingDist;
    float localSpeed;
    // currentWaypointB is the look-ahead index this method advances; the scan also stores the
    // waypoint nearest the obstacle into that obstacle's waypointIndex for AvoidObstacles.
    navigateTWaypoint.currentWaypointB = navigateTWaypoint.currentWaypointS;
    if (navigateTWaypoint.currentWaypointB >= navigateTWaypoint.waypoints.Count)
    {
      navigateTWaypoint.currentWaypointB = 0;
    }
    if (navigateTWaypoint.onPits)
    {
      int pit = navigateTWaypoint.currentWaypointPit;
      if (navigateTWaypoint.currentWaypointPit + 1 < IRDSWPManager.waypointsPits.Count)
      {
        targetSpeed = GetMaxSpeed(navigateTWaypoint.currentWaypointPit + 1, IRDSWPManager.radiusPit[navigateTWaypoint.currentWaypointPit + 1], ref IRDSWPManager.waypointsPits) / 1.1f;
      }
      else
      {
        pit = 1;
        targetSpeed = GetMaxSpeed(pit, IRDSWPManager.radiusPit[pit], ref IRDSWPManager.waypointsPits) / 1.1f;
      }
      if ((overrideMaxSpeed && targetSpeed > maxSpeedPit) || isPitting)
      {
        targetSpeed = maxSpeedPit;
      }
      // In the sector before the stall the target is the lower of 8 and half the curvature speed.
      if (!driveThroughPits && navigateTWaypoint.currentWaypointPit + IRDSWPManager.pitStopSector >= MyPit && navigateTWaypoint.currentWaypointPit <= MyPit)
      {
        targetSpeed = Mathf.Min(8, targetSpeed / 2);
      }
      // Over the pit target, brake in proportion to the excess: target 10 at speed 15 gives (1 −
      // 0.667)·2 ≈ 0.67.
      if (carInputs.GetCarSpeed() > targetSpeed)
      {
              return (1f - targetSpeed / carInputs.GetCarSpeed()) * 2f;
      }

      speedDist = center.transform.InverseTransformPoint(IRDSWPManager.waypointsPits[pit].position).z;
      // Stopping distance: v²/(2c) scaled by AggressivenessOnBrake plus 0.9 times speed; v 30, c
      // 9.81 and 1.2 give 55 + 27 = 82.
      stoppingDist = currentSpeedSqr / (2 * c) * AggressivenessOnBrake + 0.9f * GetCarSpeed();
      // Both branches equal c / tireBrakeForce, so the brake cap is that ratio, at most 1 once
      // GeneralCalculations has capped c, or 1 with external physics.
      float currentTyrebrakeForce = isExternalCarPhysics ? 1 : tireBrakeForce < c ? c / tireBrakeForce : 1 / (tireBrakeForce / c);

      if (targetSpeed == 0)
      {
        // Stop.
        return Mathf.Clamp(1, 0, currentTyrebrakeForce);
      }
      if (carInputs.GetCarSpeed() > targetSpeed)
      {
        // Stop.
        return Mathf.Clamp(Mathf.Clamp01(Mathf.Abs((carInputs.GetCarSpeed() - targetSpeed)/2f) * stoppingDist / speedDist), 0, currentTyrebrakeForce);
      }

      if (carInputs.GetCarSpeed() >= targetSpeed)
      {
        float brakeAmpli = Mathf.Clamp(Mathf.Clamp01(Mathf.Abs((carInputs.GetCarSpeed() - maxSpeed[pit])/2f)), 0, currentTyrebrakeForce + 0.1f);
        throttle *= (1-brakeAmpli);
        return brakeAmpli;
      }
      // Walks pit waypoints, at most one count's worth, until one lies beyond the stopping
      // distance; stall and override cases use fixed targets.
      int safetyCount = 0;
      while (speedDist < stoppingDist && safetyCount < IRDSWPManager.waypointsPits.Count)
      {
        safetyCount ++;
        pit = pit + 1;
        if (pit >= IRDSWPManager.waypointsPits.Count )
        {
          pit = IRDSWPManager.waypointsPits.Count -1;
        }
        if (!driveThroughPits && pit + IRDSWPManager.pitStopSector >= MyPit && pit < MyPit + IRDSWPManager.pitStopSector)
        {
          targetSpeed = Mathf.Min(8, IRDSWPManager.pitMaxSpeed / 2f);
        }
        else if (overrideMaxSpeed)
        {
          targetSpeed = IRDSWPManager.pitMaxSpeed;
        }
        else
        {
          targetSpeed = GetMaxSpeed(pit, IRDSWPManager.radiusPit[pit], ref IRDSWPManager.waypointsPits) / 1.1f;
        }
        speedDist = center.transform.InverseTransformPoint(IRDSWPManager.waypointsPits[pit].position).z;

        if (carInputs.GetCarSpeed() >= targetSpeed)
        {
          float targetSpeedSqr = targetSpeed * targetSpeed;
          // Distance to slow from v to the target under deceleration c plus drag d·v²: with c
          // 9.81, d 0.001, v 40 and target 20 it is ln(11.41/10.21)/0.002 ≈ 55.6.
          float tyreBrakeForce = (-Mathf.Log( ((c + targetSpeedSqr*d) / (c + currentSpeedSqr*d))) / (2 * d));
          float wheelFrictionLoad = AggressivenessOnBrake * tyreBrakeForce + GetCarSpeed() * 0.9f;
          if (wheelFrictionLoad >= speedDist)
          {
            // Brake grows with half the speed excess and with how far the needed distance exceeds
            // what is left; throttle is scaled down by the same amount.
            localSpeed = Mathf.Clamp01(Mathf.Abs((carInputs.GetCarSpeed() - targetSpeed)/2f) * wheelFrictionLoad / speedDist);
            throttle = Mathf.Clamp01(throttle * (1 - localSpeed));
            return Mathf.Clamp(localSpeed, 0, currentTyrebrakeForce);
          }
        }
      }
    }
    else
    {
      // On track the target is the next waypoint's limit, wrapping to index 1 at the end.
      targetSpeed = maxSpeed[navigateTWaypoint.currentWaypointS];
      if (navigateTWaypoint.currentWaypointS + 1 < navigateTWaypoint.waypoints.Count)
      {
        targetSpeed = maxSpeed[navigateTWaypoint.currentWaypointS + 1];
      }
      else
      {
        navigateTWaypoint.currentWaypointB = 1;
        targetSpeed = maxSpeed[1];
      }
      // Writes the next waypoint's limit into the current slot, so GetAccel on the following step
      // already aims for it.
      maxSpeed[navigateTWaypoint.currentWaypointS] = targetSpeed;
      if (targetSpeed <= 0)
      {
        targetSpeed = maxSpeed[navigateTWaypoint.currentWaypointS] = GetMaxSpeed(navigateTWaypoint.currentWaypointS, navigateTWaypoint.radius[navigateTWaypoint.currentWaypointS], ref navigateTWaypoint.waypoints, ref navigateTWaypoint.bankedAngle);
      }
      stoppingDist = currentSpeedSqr / (2 * c) * AggressivenessOnBrake + 0.9f * GetCarSpeed();
      // A tracked obstacle farther than the stopping distance extends the scan out to it.
      if (obstaclesInRange.Count > 0 && nearestObstacleIndex != -1 && obstaclesInRange.Count > nearestObstacleIndex)
      {
        if (stoppingDist < obstaclesInRange[nearestObstacleIndex].distanceWeight)
        {
          stoppingDist = obstaclesInRange[nearestObstacleIndex].distanceWeight;
        }
      }

      if (speedOverride > 0 && speedOverride < targetSpeed)
      {
        targetSpeed = speedOverride;
      }

      float currentTyrebrakeForce = isExternalCarPhysics ? 1 : tireBrakeForce < c ? c / tireBrakeForce : 1 / (tireBrakeForce / c);

      // Straight-line distance ahead to the look-ahead waypoint in the centre's frame.
      speedDist = center.transform.InverseTransformPoint(navigateTWaypoint.waypoints[navigateTWaypoint.currentWaypointB].position).z;

      // Already at or above the limit: brake by half the excess over the look-ahead waypoint's
      // limit, e.g. 31 against 30 gives 0.5, capped at the brake cap plus 0.1; throttle is scaled
      // by one minus it.
      if (carInputs.GetCarSpeed() >= targetSpeed)
      {
        float brakeAmpli = Mathf.Clamp(Mathf.Clamp01(Mathf.Abs((carInputs.GetCarSpeed() - maxSpeed[navigateTWaypoint.currentWaypointB])/2f)), 0, currentTyrebrakeForce + 0.1f);
        throttle *= (1 - brakeAmpli);
        return brakeAmpli;
      }
      // Scans every fifth waypoint, wrapping, for at most one waypoint count's worth of steps.
      int safetyCount = 0;
      float closestObstacleDistance = float.MaxValue;
      while ((speedDist < stoppingDist) && safetyCount < navigateTWaypoint.waypoints.Count) {
        safetyCount ++;
        // Remembers which scanned waypoint is closest to the nearest obstacle.
        if(obstaclesInRange.Count > 0 && nearestObstacleIndex != -1 && obstaclesInRange.Count > nearestObstacleIndex)
        {
          float obstacleDistance = (obstaclesInRange[nearestObstacleIndex].vars.MyTransform.position - navigateTWaypoint.waypoints[navigateTWaypoint.currentWaypointB].position).sqrMagnitude;
          if (obstacleDistance < closestObstacleDistance)
          {
            closestObstacleDistance = obstacleDistance;
            IRDSobstaclesInRange s = obstaclesInRange[nearestObstacleIndex];
            s.waypointIndex = navigateTWaypoint.currentWaypointB;
            obstaclesInRange[nearestObstacleIndex] = s;
          }
        }
        navigateTWaypoint.currentWaypointB += 5;
        if (navigateTWaypoint.currentWaypointB >= navigateTWaypoint.waypoints.Count)
        {
          navigateTWaypoint.currentWaypointB -= navigateTWaypoint.waypoints.Count;
        }
        targetSpeed = maxSpeed[navigateTWaypoint.currentWaypointB];
        if (targetSpeed <= 0)
        {
          targetSpeed = maxSpeed[navigateTWaypoint.currentWaypointB] = GetMaxSpeed(navigateTWaypoint.currentWaypointB, navigateTWaypoint.radius[navigateTWaypoint.currentWaypointB], ref navigateTWaypoint.waypoints, ref navigateTWaypoint.bankedAngle);
        }
        if (speedOverride > 0 && speedOverride < targetSpeed)
        {
          targetSpeed = speedOverride;
        }

        // Distance along the track from cumulative segment lengths; when the look-ahead has
        // wrapped past the end, the rest of the lap is added.
        if (navigateTWaypoint.currentWaypointS > navigateTWaypoint.currentWaypointB)
        {
          speedDist = (navigateTWaypoint.SegmentDistanceFromStart[navigateTWaypoint.waypoints.Count - 1] - navigateTWaypoint.SegmentDistanceFromStart[navigateTWaypoint.currentWaypointS] + navigateTWaypoint.SegmentDistanceFromStart[navigateTWaypoint.currentWaypointB]);
        }
        else
        {
          speedDist = (navigateTWaypoint.SegmentDistanceFromStart[navigateTWaypoint.currentWaypointB] - navigateTWaypoint.SegmentDistanceFromStart[navigateTWaypoint.currentWaypointS]);
        }

        if (carInputs.GetCarSpeed() >= targetSpeed)
        {
          float targetSpeedSqr = targetSpeed * targetSpeed;
          float tyreBrakeForce = (-Mathf.Log(((c + targetSpeedSqr * d) / (c + currentSpeedSqr * d))) / (2 * d));
          float wheelFrictionLoad = AggressivenessOnBrake * tyreBrakeForce + GetCarSpeed() * 0.9f;

          if (wheelFrictionLoad >= speedDist)
          {
            // Brake scales with half the speed excess and with the share of braking distance the
            // remaining distance does not cover: excess 20, needed 80, left 76 gives 10 × 0.05 =
            // 0.5.
            localSpeed = Mathf.Clamp01(Mathf.Abs((carInputs.GetCarSpeed() - targetSpeed)/2f) * (1 - speedDist / wheelFrictionLoad));
            throttle = Mathf.Clamp01(throttle * (1 - localSpeed));
            return Mathf.Clamp(localSpeed, 0, currentTyrebrakeForce);
          }

        }
      }
    }
    return 0;
  }

  /// <summary>
  /// Steers straight at one point; passing it as both ends makes the look-ahead blend return that
  /// point.
  /// </summary>
  private float getSteer(Vector3 targetPoint, int[] o, bool useOvertakes)
  {
    return getSteer(targetPoint, targetPoint, o, useOvertakes, false);
  }

  /// <summary>
  /// Returns the target's sideways distance over its total distance, about the sine of the angle to
  /// it, divided by a factor near 1: mass 1000 with LOOKAHEAD_FACTOR 0.33 gives Lerp(1, 1.5,
  /// 0.0825) ≈ 1.04, so a target 45 degrees right yields about 0.68.
  /// </summary>
  private float getSteer(Vector3 targetPoint, Vector3 previousT, int[] o, bool useOvertakes, bool onPits)
  {
    Vector2 targetPointLocal = getTargetPoint(targetPoint, previousT, o, useOvertakes, onPits);
    float steerTemp = targetPointLocal.x / (targetPointLocal.magnitude * Mathf.Lerp(1, Mathf.Clamp(1500/mass, 0.7f, 2), (LOOKAHEAD_FACTOR / 4f)));
    if(tireSlipRatio)
    {
      steerF += 0.01f;
      if (steerF > 2)
      {
        steerF = 2;
      }
      steerTemp *= steerF;
    }
    else
    {
      if(steerF > 1.01f)
      {
        steerF -= 0.01f;
      }
      else
      {
        steerF = 1;
      }
    }
    
    return steerTemp;
  }

  /// <summary>
  /// Builds the point to steer at: slides from prev toward Point by the look-ahead, adds the
  /// lateral offset sum, and returns it in the front axle's local x and z.
  /// </summary>
  private Vector2 getTargetPoint(Vector3 Point, Vector3 prev, int[] o, bool useOvertakes, bool onPits)
  {
    float nextTilt = 0;
    if (navigateTWaypoint.onPits)
    {
      int w1 = Mathf.Clamp(NavigateTWaypoints.currentWaypointPit - 1, 0, IRDSWPManager.waypointsPits.Count - 1);
      // Approaching the stall the look-ahead is a third of normal, kept between half and three car
      // lengths, so the car turns in tightly.
      if(onPits)
      {
        float biasMinus = lookAheadDistance / 3.0f;
        biasMinus = Mathf.Clamp(biasMinus, halfCarDepth, carDepth * 3);
        Point = Vector3.Lerp(prev, Point,
          1 - Mathf.Abs(biasMinus + navigateTWaypoint.RelativeWaypointPosition.z) / IRDSWPManager.waypointsPits[w1].InverseTransformPoint(IRDSWPManager.waypointsPits[NavigateTWaypoints.currentWaypointPit].position).z);
      }
      else
      {
        Point = Vector3.Lerp(prev, Point,
          1 - Mathf.Abs(lookAheadDistance + navigateTWaypoint.RelativeWaypointPosition.z) / IRDSWPManager.waypointsPits[w1].InverseTransformPoint(IRDSWPManager.waypointsPits[NavigateTWaypoints.currentWaypointPit].position).z);
      }
      if (useOvertakes)
      {
        nextTilt = overtakeOffsetX * overtakeFactor + oppSideCollisionOffsetX * collisionSideFactor + trackSidesOffsetX * sideAvoidingFactor;
      }
      Point += IRDSWPManager.waypointsPits[NavigateTWaypoints.currentWaypointPit].transform.right * nextTilt;
    }
    else
    {
      // Blend factor 1 − |lookAheadDistance + RelativeWaypointPosition.z| / segment length; Lerp
      // clamps it, so with segment 20 and a sum of 5 the point lies three quarters of the way from
      // prev to Point.
      Point = Vector3.Lerp(prev, Point,
        1 - Mathf.Abs(lookAheadDistance + navigateTWaypoint.RelativeWaypointPosition.z) / (navigateTWaypoint.SegmentDistanceFromStart[NavigateTWaypoints.currentWaypoint] - navigateTWaypoint.SegmentDistanceFromStart[NavigateTWaypoints.currentWaypoint - 1 >= 0 ? NavigateTWaypoints.currentWaypoint - 1 : navigateTWaypoint.waypoints.Count - 1]));
      if (useOvertakes)
      {
        // overtakeFactor is forced to 1 here; the sum adds the obstacle, overtake, side-collision,
        // back-to-line and edge offsets, then the global bounds from AvoidObstacles clamp it.
        overtakeFactor = 1;
        nextTilt = AvoidObstacles(o) + opponentOvertake(o) * overtakeFactor + steerFilterSCollition(o[1]) * collisionSideFactor + getSteerCorrection() + steerSideFilter() * sideAvoidingFactor;
        nextTilt = Mathf.Clamp(nextTilt, globalClampL, globalClampR);
      }
      else
      {
        // Without offsets, as when chasing, the back-to-line offset is dropped too.
        nextTilt = 0;
        offTrackOffsetX = 0;
      }
      Point += navigateTWaypoint.waypoints[navigateTWaypoint.currentWaypoint].transform.right * nextTilt;
    }
    // Uses the axle's own height so slope does not affect steering, and moves the navigation's
    // current-waypoint marker to the target.
    if (wheelsCenter)
    {
      Vector3 targetPointLocal = wheelsCenter.transform.InverseTransformPoint(Point.x, wheelsCenter.transform.position.y, Point.z);
      float steerX = targetPointLocal.x;
      float steerZ = targetPointLocal.z;
      navigateTWaypoint.CurrentWaypointTransform.position = Point;
      return new Vector2(steerX, steerZ);
    }
    else
    {
      // Without an axle marker the world point goes back as x and y through Vector2's implicit
      // conversion.
      return Point;
    }
  }

  /// <summary>
  /// Maintains offTrackOffsetX, the offset that brings the car back to the line after it has been
  /// pushed aside.
  /// </summary>
  private float getSteerCorrection()
  {
    if (navigateTWaypoint.onPits)
    {
      return offTrackOffsetX;
    }
    else
    {
      if (IRDSStatistics.canRace || rollingStart)
      {
      // All wheels off the ground: re-anchor the offset to where the car is, minus the other
      // offsets, so landing does not jerk it back.
      if (carInputs.allTiresOffGround)
      {
        offTrackOffsetX = (navigateTWaypoint.waypoints[(NavigateTWaypoints.currentWaypointS)].InverseTransformPoint(myTransform.position).x
          - overtakeOffsetX - oppSideCollisionOffsetX - trackSidesOffsetX);
      }
      // On track and nearly on line, snap to 0; otherwise step by backToLineIncrement per call
      // toward overtakeOffsetIncrementMin, e.g. from −0.5 at 0.01 per call in about 50 calls.
      if ((OnTrack) && Mathf.Abs(offTrackOffsetX / 2) < 0.01f)
      {
        offTrackOffsetX = 0;

      }
      else if (offTrackOffsetX > overtakeOffsetIncrementMin)
      {
        if (IRDSStatistics.canRace || rollingStart)
        {
          offTrackOffsetX = offTrackOffsetX - backToLineIncrement;
        }
      }
      else if (offTrackOffsetX < overtakeOffsetIncrementMin)
      {
        if (IRDSStatistics.canRace || rollingStart)
        {
         offTrackOffsetX += backToLineIncrement;
        }
      }
    }
    else
    {
     // Without canRace or a rolling start, the offset simply tracks the car's lateral position.
     offTrackOffsetX = navigateTWaypoint.waypoints[(NavigateTWaypoints.currentWaypointS)].InverseTransformPoint(myTransform.position).x;
    }
  }
  
  // Off track the other three offsets are dropped, so only this one steers back.
  if ((OnTrack == false))
  {
   overtakeOffsetX = 0;
   oppSideCollisionOffsetX = 0;
   trackSidesOffsetX = 0;
  }

  return offTrackOffsetX;
}

  /// <summary>
  /// Look-ahead grows with speed and with the fraction of top speed, floored at 0.1: constant 10,
  /// factor 0.33, speed 30 of 60 gives 10 + 9.9·0.5 ≈ 15; speed 3 gives about 10.1.
  /// </summary>
  public float GetLookahead()
  {
    return (LookAheadConst + (carInputs.GetCarSpeed() * LOOKAHEAD_FACTOR) * (Mathf.Clamp((carInputs.GetCarSpeed() / carInputs.GetTopSpeed()), 0.1f, 1f)));
  }

  /// <summary>
  /// Raises the brake for the nearest car in the collision path, o[0]. It compares the distance
  /// needed to slow to that car's speed, plus LENGTH_MARGIN and a speed-dependent extra, with the
  /// gap; inside it, throttle is cut and the brake may rise.
  /// </summary>
  private float collisionPreventBrakeFilter(float brake, int[] o)
  {
    if (opponentsQty != 0)
    {
      // Cleared here every step; opponentOvertake reads it later in the same step.
      copTargetBehind = false;
      if (o == null)
      {
        return brake;
      }

      if (o[0] != -1)
      {
        // In a pit-lane override the opponent's squared speed is divided by 3, so this car starts
        // braking sooner behind it.
        float targetSpeedSqr = (OpponentsVar[o[0]].currentSpeedSqr);
        float obSpeed = OpponentsVar[o[0]].carInputs.GetCarSpeed();
        if (NavigateTWaypoints.onPits && overrideMaxSpeed)
        {
          targetSpeedSqr /= 3;
        }
        float IntBrakingDist = (-Mathf.Log((c + targetSpeedSqr * d) / (c + currentSpeedSqr * d)) / (2 * d)) + LENGTH_MARGIN;
        float currSpeed = GetCarSpeed();
        // Closing more than 10 faster, or the car ahead under 10, adds up to one speed's worth: at
        // speed 40 the extra is 0.5·40 = 20.
        if (currSpeed - obSpeed > 10 || (obSpeed < 10 && currSpeed > 1))
        {
          IntBrakingDist += Mathf.Clamp01(currSpeed / 80f) * currSpeed;
        }

        if (IntBrakingDist >= frontDistance[o[0]])
        {
          // Brake demand is the share of braking distance already used plus own speed over theirs;
          // a stopped car counts as speed 1.
          float speed = 1 - (frontDistance[o[0]] / IntBrakingDist) + (currSpeed / (obSpeed == 0 ? 1 : obSpeed));
          if (OpponentsVar[o[0]].GetCarSpeed() < 5 && currSpeed > 10)
          {
            speed *= 2;
          }
          // Throttle scales by 1/(10·demand): a demand of 0.5 leaves a fifth.
          throttle = Mathf.Clamp01(throttle * (1 / (speed * 10)));
          // Closing slower than 5 keeps the corner brake; only the throttle cut applies.
          if(currSpeed - obSpeed < 5)
          {
            return brake;
          }
          if(brake > speed)
          {
            speed = brake;
          }
          float tyreBrakeForce = tireBrakeForce < c ? c / tireBrakeForce : 1 / (tireBrakeForce / c);
          return Mathf.Clamp(speed, 0, tyreBrakeForce);
        }
      }
    }
    return brake;
  }

  /// <summary>
  /// Ranks opponents from fresh checkOpponentState data: [0] nearest colliding car ahead, [1]
  /// nearest alongside by |catchdist|, [2] overtake candidate by its speed over (own speed + 1)
  /// times gap, so slow near cars rank first; speed 20 at gap 30 with own speed 29 scores 20.
  /// </summary>
  private int[] GetOpponentsAvoidance()
  {
    int[] p = new int[3];
    p[0] = -1;
    p[1] = -1;
    p[2] = -1;

    float mind = float.MaxValue;
    float mind1 = float.MaxValue;
    float mind2 = float.MaxValue;
    copPatrolMode = false;
    carInputs.activatePoliceSiren = false;
    if (opponentsQty != 0)
    {
      for (int i = 0; i < OpponentsVar.Count; i++)
      {
        // Guards against arrays shorter than OpponentsVar.
        if (i < opponentInFront.Length)
        {
          checkOpponentState(i);
          // Both cars in the pit lane: a geometric test replaces the track one, flagging a car
          // less than 100 ahead that overlaps the combined half widths plus 1 when it is also
          // within 60 degrees or close in front.
          if (waypointscharged.pitsActive && NavigateTWaypoints.onPits && OpponentsVar[i].NavigateTWaypoints.onPits)
          {
            Vector3 distv = center.InverseTransformPoint(OpponentsVar[i].GetCenter().position);
            float opdist = Mathf.Abs(Mathf.Atan2(distv.x, distv.z) * Mathf.Rad2Deg);
            frontDistance[i] = distv.z;
            float diag = halfCarWidth + OpponentsVar[i].halfCarWidth + 1;
            if ((opdist < 60 && Mathf.Abs(distv.x) < diag) || frontDistance[i] < carDepth + 10)
            {

              if (frontDistance[i] > 0 && frontDistance[i] < 100 && Mathf.Abs(distv.x) < diag)
              {

                opponentInFront[i] = true;
                opponentColl[i] = true;
                resetTimer1 = 0;
              }
              else
              {
                opponentInFront[i] = false;
                opponentColl[i] = false;
              }
            }
            else
            {
              opponentInFront[i] = false;
              opponentColl[i] = false;
            }
          }

          if (opponentInFront[i] && opponentColl[i])
          {

            float mydist = frontDistance[i];
            if (mydist < mind)
            {
              mind = mydist;
              p[0] = i;
            }
          }

          if (opponentInRight[i] || opponentInLeft[i])
          {
            float mydist = Mathf.Abs(catchdist[i]);
            if (mydist < mind1)
            {
              mind1 = mydist;
              p[1] = i;
            }
          }

          if (opponentInFront[i] && overTakeOP[i])
          {
            float mydist = (((oppSpeed[i] == 0) ? 0.001f : oppSpeed[i]) / (carInputs.GetCarSpeed() + 1f)) * frontDistance[i];
            if (mydist < mind2)
            {
              mind2 = mydist;
              p[2] = i;
              opponentToOvertake = true;
            }
          }
        }
      }
    }
    return p;
  }

  /// <summary>
  /// Same approach as collisionPreventBrakeFilter for the nearest colliding obstacle, using its
  /// forward speed; no speed ratio is added to the demand.
  /// </summary>
  private float GetObstacleCollisionPrevent(float brake)
  {
    if (obstaclesInRange.Count > 0 && obstaclesInRange.Count > nearestCollObstacleIndex && nearestCollObstacleIndex != -1 && obstaclesInRange[nearestCollObstacleIndex].coll)
    {
      float t = obstaclesInRange[nearestCollObstacleIndex].vars.Speed.z;
      float objectSpeedSquared = t * t;
      float IntBrakingDist = (-Mathf.Log((c + objectSpeedSquared * d) / (c + currentSpeedSqr * d)) / (2 * d)) + LENGTH_MARGIN;
      if (IntBrakingDist >= obstaclesInRange[nearestCollObstacleIndex].distanceWeight)
      {
        float speed = 1 - (obstaclesInRange[nearestCollObstacleIndex].distanceWeight / IntBrakingDist);
        throttle = Mathf.Clamp01(throttle * (1 / (speed * 10)));
        if (brake > speed)
        {
          speed = brake;
        }
        float tyreBrakeForce = tireBrakeForce < c ? c / tireBrakeForce : 1 / (tireBrakeForce / c);
        return Mathf.Clamp(speed, 0, tyreBrakeForce);
      }
    }
    return brake;
  }

  /// <summary>
  /// Rebuilds obstaclesInRange each call: classify each obstacle, then pick the nearest colliding
  /// and side ones and group neighbours.
  /// </summary>
  private void GetObstacleAvoidance()
  {
    obstaclesInRange.Clear();
    CheckObstacleState();
    MergeObstacles();
  }

  /// <summary>
  /// Finds the nearest colliding and nearest side obstacle, and records on the nearest obstacle the
  /// outermost neighbours to its left and right that lie within two car lengths and leave less than
  /// a car width plus margin between, so AvoidObstacles can steer around the group.
  /// </summary>
  private void MergeObstacles()
  {
    if (obstaclesInRange.Count == 0)
    {
      return;
    }
    if(nearestObstacleIndex != -1 && nearestObstacleIndex < obstaclesInRange.Count)
    {
      IRDSobstaclesInRange s = obstaclesInRange[nearestObstacleIndex];
      s.obstacleToLeftIndex = -1;
      s.obstacleToRightIndex = -1;
      s.leftMostObstacleDinstance = 0;
      s.rightMostObstacleDinstance = 0;
      obstaclesInRange[nearestObstacleIndex] = s;
    }
    float collWeight = float.MaxValue;
    float sideWeight = float.MaxValue;
    nearestSideObstacleIndex = nearestCollObstacleIndex = -1;
    for (int i = 0; i < obstaclesInRange.Count; i++)
    {
      if(obstaclesInRange[i].coll && obstaclesInRange[i].distanceWeight < collWeight)
      {
        collWeight = obstaclesInRange[i].distanceWeight;
        nearestCollObstacleIndex = i;
      }
      if(((obstaclesInRange[i].inLeft || obstaclesInRange[i].inRight)))
      {
        if (obstaclesInRange[i].sideWeight < sideWeight)
        {
          sideWeight = obstaclesInRange[i].sideWeight;
          nearestSideObstacleIndex = i;
        }
       }
       if (i != nearestObstacleIndex && nearestObstacleIndex != -1)
       {
        if (obstaclesInRange.Count <= nearestObstacleIndex)
        {
          return;
        }
        bool isOnLeft = (obstaclesInRange[nearestObstacleIndex].obstacleDistance.z - obstaclesInRange[i].obstacleDistance.z) < 0;
        bool isOnRight = (obstaclesInRange[nearestObstacleIndex].obstacleDistance.x - obstaclesInRange[i].obstacleDistance.x) > 0;
        int leftIndex = obstaclesInRange[nearestObstacleIndex].obstacleToLeftIndex != -1 ? obstaclesInRange[nearestObstacleIndex].obstacleToLeftIndex : nearestObstacleIndex;
        int rightIndex = obstaclesInRange[nearestObstacleIndex].obstacleToRightIndex != -1 ? obstaclesInRange[nearestObstacleIndex].obstacleToRightIndex : nearestObstacleIndex;
        float frontDistance = obstaclesInRange[i].obstacleDistance.z + (isOnLeft ? 1 : -1) * obstaclesInRange[i].depth / 2 - (obstaclesInRange[nearestObstacleIndex].obstacleDistance.z - (isOnLeft ? -1 : 1) * obstaclesInRange[nearestObstacleIndex].depth / 2);
        float lateralDistance = obstaclesInRange[i].obstacleDistance.x + (isOnRight ? 1 : -1) * obstaclesInRange[i].width / 2 - ((isOnRight ? -1 : 1) * obstaclesInRange[isOnRight ? leftIndex: rightIndex].obstacleDistance.x + obstaclesInRange[isOnRight ? leftIndex : rightIndex].width / 2);
        if (frontDistance < carDepth * 2 && lateralDistance < carWidth + sideMargin)
        {
          IRDSobstaclesInRange s = obstaclesInRange[nearestObstacleIndex];
          if (isOnRight)
          {
            float left = obstaclesInRange[i].obstacleDistance.x - obstaclesInRange[i].width/2;
            if (obstaclesInRange[nearestObstacleIndex].leftMostObstacleDinstance > left)
            {
              s.leftMostObstacleDinstance = left;
              s.obstacleToLeftIndex = i;
            }
          }
          else
          {
            float right = obstaclesInRange[i].obstacleDistance.x + obstaclesInRange[i].width/2;
            if (obstaclesInRange[nearestObstacleIndex].rightMostObstacleDinstance < right)
            {
              s.rightMostObstacleDinstance = right;
              s.obstacleToRightIndex = i;
            }
          }
          obstaclesInRange[nearestObstacleIndex] = s;
        }
       }
    }
  }

  /// <summary>
  /// Builds one IRDSobstaclesInRange per tracked obstacle: signed distance, apparent size, and
  /// whether it lies ahead and in the steered path, alongside, or far behind; also picks the
  /// nearest one ahead.
  /// </summary>
  private void CheckObstacleState()
  {
    float closestDistance = float.MaxValue;
    float closestDistanceX = float.MaxValue;
    nearestObstacleIndex = -1;
    for (int i = 0; i < obstacleVars.Count; i++)
    {
      if(obstacleVars[i] == null)
      {
        obstacleVars.RemoveAt(i);
        continue;
      }
      IRDSobstaclesInRange s = new IRDSobstaclesInRange();
      s.vars = obstacleVars[i];
      s.obstacleDistance = center.transform.InverseTransformPoint(s.vars.Center.position);
      // Distance signed by whether the obstacle lies ahead (z > 0) or behind.
      float mag = (s.obstacleDistance.magnitude * Mathf.Sign(s.obstacleDistance.z));
      float magX = Mathf.Abs(s.obstacleDistance.x);
      // Rotates the offset by the current steering angle so the path test follows where the front
      // wheels point.
      Vector3 relDistVec = RotateAroundPoint(s.obstacleDistance, Vector3.zero, Quaternion.Euler(0, -steering * maxSteerLock, 0));
      // The nearest must be beyond half the car length ahead and closer both overall and sideways
      // than the previous best.
      if (s.obstacleDistance.z > halfCarDepth && mag < closestDistance && magX < closestDistanceX)
      {
        closestDistance = mag;
        closestDistanceX = magX;
        nearestObstacleIndex = i;
      }
      s.distanceWeight = mag;
      // Apparent footprint from alignment: parallel keeps width and depth, crosswise swaps them,
      // so a 2 by 4 obstacle at right angles counts as 4 wide and 2 deep.
      float alineacion = Mathf.Abs(Vector3.Dot(myTransform.forward, s.vars.MyTransform.forward));
      s.width = Mathf.Abs(s.vars.CarWidth * alineacion + s.vars.CarDepth * (1-alineacion));
      s.depth = Mathf.Abs(s.vars.CarDepth * alineacion + s.vars.CarWidth * (1-alineacion));
      float cumWidth = halfCarWidth + s.width/2;
      // After removing both half lengths: ahead, far behind (more than twice the combined half
      // length), or overlapping lengthwise and so alongside on the side its x gives.
      if (mag > -halfCarDepth)
      {
        float dist = s.vars.CarDepth / 2 + halfCarDepth;
        s.sideWeight = s.obstacleDistance.x;
        mag -= dist;
        if (mag >= -halfCarDepth)
        {
          s.inFront = true;
          s.freeSpaceOnLeft = true;
          s.freeSpaceOnRight = true;
          bool relCol = Mathf.Abs(relDistVec.x) < cumWidth;
          if (s.obstacleDistance.z > 0 & relCol)
          {
            s.coll = true;
          }
        }else if(mag < -(dist * 2))
        {
          s.coll = false;
          s.inFront = false;
          s.freeSpaceOnLeft = false;
          s.freeSpaceOnRight = false;
        }
        else
        {
          if(s.sideWeight < 0)
          {
            s.inLeft = true;
            s.inRight = false;
          }else if(s.sideWeight > 0)
          {
            s.inLeft = false;
            s.inRight = true;
          }
        }
      }
      else
      {
        s.coll = false;
        s.inLeft = false;
        s.inRight = false;
        s.inFront = false;
        s.freeSpaceOnLeft = false;
        s.freeSpaceOnRight = false;
      }
      obstaclesInRange.Add(s);
    }
  }

  /// <summary>
  /// Fills the flags and distances for opponent i: gap along the track, or straight-line when on
  /// different tracks or off track, then whether it is ahead and worth passing, in the steered
  /// path, behind, or alongside left or right.
  /// </summary>
  private void checkOpponentState(int i)
  {
    opponentColl[i] = false;
    opponentInLeft[i] = false;
    opponentInRight[i] = false;
    opponentInFront[i] = false;
    if (!isExternalCarPhysics)
    {
      carInputs.soundController.avoidingLeft = false;
      carInputs.soundController.avoidingRight = false;
      carInputs.soundController.avoiding = false;
      carInputs.soundController.overtaking = false;
      carInputs.soundController.overtakingLeft = false;
      carInputs.soundController.overtakingRight = false;
    }
    float curTime = Time.time - lastOvertakeTime[i];
    if (curTime > 2)
    {
      overTakeOP[i] = false;
    }
    else
    {
      overTakeOP[i] = false;
    }
    if (OpponentsVar[i].GetCenter() == null)
    {
      Debug.Log("Null center");
      return;
    }

    Vector3 alpha = center.transform.InverseTransformPoint(OpponentsVar[i].GetCenter().position);
    float mag = (alpha.magnitude * Mathf.Sign(alpha.z));
    // Gap along the track from myDistance, choosing between the direct difference and one that
    // adds a full lap length by comparing the two.
    if (NavigateTWaypoints.currentWaypointS < OpponentsVar[i].NavigateTWaypoints.currentWaypointS)
    {

      float distDelta = myDistance - OpponentsVar[i].myDistance;
      float distDelta1 = -myDistance + (IRDSWPManager.SegmentDistanceFromStart[IRDSWPManager.waypoints.Count - 1] + OpponentsVar[i].myDistance);
      if (distDelta1 < distDelta)
      {
        frontDistance[i] = -distDelta1;
      }
      else
      {
        frontDistance[i] = distDelta;
      }
    }
    else
    {
      float distDelta = IRDSWPManager.SegmentDistanceFromStart[IRDSWPManager.waypoints.Count - 1] + (myDistance - OpponentsVar[i].myDistance);
      float distDelta1 = -myDistance + OpponentsVar[i].myDistance;
      if (distDelta1 < distDelta)
      {
        frontDistance[i] = -distDelta1;
      }
      else
      {
        frontDistance[i] = distDelta;
      }
    }
    // On different sub-tracks or off track, the straight-line signed distance is used instead.
    if (navigateTWaypoint.currentTrack != OpponentsVar[i].NavigateTWaypoints.currentTrack || !OnTrack)
    {
      frontDistance[i] = mag;
    }
    // Outside the front and back windows the flags stay cleared.
    if (mag > frontCollDist || mag < -backCollDist)
    {
      return;
    }
    if (frontDistance[i] > -backCollDist && frontDistance[i] < frontCollDist)
    {
      float obDepth = OpponentsVar[i].carDepth / 2 + halfCarDepth;
      Vector3 sidedistance = alpha.normalized;
      sidedist[i] = alpha.x;
      oppSpeed[i] = OpponentsVar[i].carInputs.GetCarSpeed();
      frontDistance[i] -= obDepth;
      getOpponentWidth(i);
      float cumWidth = halfCarWidth + width[i] / 2;
      // Closing speed above the overtake margin, at least 1.5. With LENGTH_MARGIN 2, own speed 30,
      // theirs 25 and margin 1: rsrw 4, tailgate distance 8, braking distance (900 − 625)/19.62 +
      // 8 ≈ 22.
      float rsrw = Mathf.Clamp(carInputs.GetCarSpeed() - (oppSpeed[i] + overtakeSpeedDiference), 1.5f, float.MaxValue);
      float intBrakingDist = ((currentSpeedSqr - oppSpeed[i] * oppSpeed[i]) / (2 * c) + LENGTH_MARGIN * rsrw) * Mathf.Clamp01(rsrw);
      float tailgateDistance = GetCarSpeed() < 5 ? 20 : LENGTH_MARGIN * Mathf.Max(1.5f,rsrw);
      float oSpeed = oppSpeed[i] < 2 ? 0 : oppSpeed[i] + overtakeSpeedDiference;
      // True when the opponent is at or under its own corner limit, or in the pits at speed 1 or
      // less.
      bool noRestrictionOnOtherAiSpeed = oppSpeed[i] <= (OpponentsVar[i].NavigateTWaypoints.onPits ? 1 : maxSpeed[OpponentsVar[i].NavigateTWaypoints.currentWaypointS]);
     // Worth passing: ahead within braking or tailgate distance, and either slow enough, or this
     // car is easing off below its limit, or noRestrictionOnOtherAiSpeed holds.
     if (frontDistance[i] > 0
       && (frontDistance[i] < intBrakingDist || frontDistance[i] < tailgateDistance)
       && ((oSpeed <= carInputs.GetCarSpeed() ||
         (carInputs.inputTorque < 0.9f && GetMaxSpeed() > GetCarSpeed())) || noRestrictionOnOtherAiSpeed))
     {
       // Overtaking is allowed only 10 s after startTime, after lap 1, or against a human-driven
       // car.
       if (Time.time - startTime > 10 || NavigateTWaypoints.Lap > 1 || OpponentsVar[i].carInputs.carPilot)
       {
         overTakeOP[i] = true;
         if (!isExternalCarPhysics)
         {
           carInputs.soundController.overtaking = true;
         }
       }
       opponentInFront[i] = true;
       lastOvertakeTime[i] = Time.time;
       catchdist[i] = sidedist[i];
     }
     else
     {
       if (curTime > 2)
       {
         overTakeOP[i] = false;
         if (!isExternalCarPhysics)
         {
           carInputs.soundController.overtaking = false;
         }
       }
       opponentInFront[i] = false;
     }
     // Overlapping or ahead: test the steered path; a colliding car within 3·LENGTH_MARGIN is also
     // flagged for passing.
     if (frontDistance[i] >= -halfCarDepth)
     {
       opponentInFront[i] = true;
       Vector3 relDistVec = RotateAroundPoint(alpha, Vector3.zero, Quaternion.Euler(0, -steering * maxSteerLock, 0));
       bool relCol = Mathf.Abs(relDistVec.x) < cumWidth;
       if (sidedistance.z > 0 & relCol)
       {
        frontDistance[i] = (mag - obDepth);
        opponentColl[i] = true;
        float margin = LENGTH_MARGIN * 3;
        if (frontDistance[i] < margin)
        {
          if (!isExternalCarPhysics)
          {
            carInputs.soundController.overtaking = true;
          }
          overTakeOP[i] = true;
          lastOvertakeTime[i] = Time.time;
        }
       }
       else
       {
         opponentColl[i] = false;
         if (curTime > 2)
         {
           overTakeOP[i] = false;
         }
       }
     }
     else if (frontDistance[i] < -obDepth*2)
     {
       opponentColl[i] = false;
       overTakeOP[i] = true;
       opponentInFront[i] = false;
     }
     else
     {
       // Lengthwise overlap, so the car is alongside: catchdist gets the raw lateral offset and
       // the side comes from the sign of the normalised x.
       overTakeOP[i] = true;
       catchdist[i] = sidedist[i];
       sidedist[i] = sidedistance.x;
       if (sidedist[i] < 0)
       {
        if (!isExternalCarPhysics)
        {
          carInputs.soundController.avoidingRight = true;
          carInputs.soundController.avoiding = true;
        }
        opponentInLeft[i] = true;
        opponentInRight[i] = false;
       }
       else if (sidedist[i] > 0)
       {
        if (!isExternalCarPhysics)
        {
          carInputs.soundController.avoidingLeft = true;
          carInputs.soundController.avoiding = true;
        }
        opponentInLeft[i] = false;
        opponentInRight[i] = true;
       }
     }
   }
    else
    {
      opponentColl[i] = false;
      opponentInLeft[i] = false;
      opponentInRight[i] = false;
      opponentInFront[i] = false;
      if (curTime > 2)
      {
        if (!isExternalCarPhysics)
        {
          carInputs.soundController.overtaking = false;
        }
        overTakeOP[i] = false;
      }
    }

  }

  private Vector3 RotateAroundPoint(Vector3 point, Vector3 pivot, Quaternion angle)
  {
    Vector3 direction = point - pivot; //get point direction relative to pivot
    direction = angle * direction; //rotate it
    point = direction + pivot; //calculate rotated point
    return point; //return it
  }

  /*
  Steer Filter S:
      Uses the opponents positions to find out which direction is unobstructed.

  */
  private float steerFilterSCollition(int o)
  {
    // Side step away from the nearest car alongside, o[1].
    if (opponentsQty != 0)
    {
      if (o != -1 && (IRDSStatistics.canRace || rollingStart))
      {
          float margin = halfCarWidth + width[o] / 2;
          // Turns catchdist into the clear gap between bodies, not below 0; this value stays until
          // checkOpponentState rewrites it.
          catchdist[o] = Mathf.Clamp(Mathf.Abs(catchdist[o]) - margin, 0, float.MaxValue);
          // Closer means bigger steps: with SIDE_MARGIN 1 and gap 0.5 the step is twice the base
          // increment; a gap of 0 gives infinity and so the maximum.
          float mag = Mathf.Clamp(overtakeOffsetIncrement * Mathf.Abs(SIDE_MARGIN / catchdist[o]), overtakeOffsetIncrementMin, overtakeOffsetIncrementMax);
          float pL = NavigateTWaypoints.relativeLWPosition.x;
          float pR = NavigateTWaypoints.relativeRWPosition.x;
          float minMargin = sideMargin + halfCarWidth;
          // Vertical part of the cross product of the two velocities; beyond ±5 it triggers a step
          // even when the gap is not yet small.
          float cDist = Vector3.Cross(myBody.velocity, OpponentsVar[o].myBody.velocity).y;
          // Moves away only while both the car's and the target's edge distances leave room beyond
          // the margin.
          if (opponentInRight[o] && (catchdist[o] < SIDE_MARGIN || cDist < -5)
            && pL > minMargin && NavigateTWaypoints.RelativeWaypointPositionLeftOnCar.x > minMargin)
          {
            oppSideCollisionOffsetX -= mag;
          }
          else if (opponentInLeft[o] && (catchdist[o] < SIDE_MARGIN || cDist > 5)
            && pR < -minMargin && NavigateTWaypoints.RelativeWaypointPositionRightOnCar.x < -minMargin)
          {
            oppSideCollisionOffsetX += mag;
          }
      }
      else
      {
        // No side car: decay by backToLineIncrement, snapping to 0 once inside it.
        if (oppSideCollisionOffsetX > backToLineIncrement)
        {
          oppSideCollisionOffsetX -= backToLineIncrement;
        }
        else if (oppSideCollisionOffsetX < -backToLineIncrement)
        {
          oppSideCollisionOffsetX += backToLineIncrement;
        }
        else
        {
          oppSideCollisionOffsetX = 0;
        }
      }
    }
    else
    {
      oppSideCollisionOffsetX = 0;
    }
    // Clamped to the track offsets from navigation.
    oppSideCollisionOffsetX = Mathf.Clamp(oppSideCollisionOffsetX, -navigateTWaypoint.clampOffsetL, navigateTWaypoint.clampOffsetR);
    return oppSideCollisionOffsetX;
  }

  /*
  Steer Side Filter:
      Avoids hugging the side walls.

      
  */
  private float steerSideFilter()
  {
    // Checks the car's own edge distances first, then those at the target, and nudges by the step
    // size away from the first edge closer than the margin; with all clear the offset decays.
    float waypointPosL = NavigateTWaypoints.RelativeWaypointPositionLeftOnCar.x;
    float waypointPosR = NavigateTWaypoints.RelativeWaypointPositionRightOnCar.x;
    float pL = NavigateTWaypoints.relativeLWPosition.x;
    float pR = NavigateTWaypoints.relativeRWPosition.x;
    float minMargin = sideMargin + halfCarWidth;
    // Before the start the offset stays at 0.
    if (IRDSStatistics.canRace || rollingStart)
    {
      if (waypointPosL < minMargin)
      {
        trackSidesOffsetX += overtakeOffsetIncrement;
      }
      else if (waypointPosR > -minMargin)
      {
        trackSidesOffsetX -= overtakeOffsetIncrement;
      }
      else if (pL < minMargin)
      {
        trackSidesOffsetX += overtakeOffsetIncrement;
      }
      else if (pR > -minMargin)
      {
        trackSidesOffsetX -= overtakeOffsetIncrement;
      }
      else if (trackSidesOffsetX > backToLineIncrement)
      {
        trackSidesOffsetX -= backToLineIncrement;
      }
      else if (trackSidesOffsetX < -backToLineIncrement)
      {
        trackSidesOffsetX += backToLineIncrement;
      }
      else
      {
        trackSidesOffsetX = 0;
      }
    }
    else
    {
      trackSidesOffsetX = 0;
    }
    trackSidesOffsetX = Mathf.Clamp(trackSidesOffsetX, -navigateTWaypoint.clampOffsetL, navigateTWaypoint.clampOffsetR);
    return trackSidesOffsetX;
  }

  /// <summary>
  /// Like the opponent side filter but for the nearest obstacle alongside, working on
  /// obstacleSidesAvoidOffset; AvoidObstacles adds its result.
  /// </summary>
  private float steerFilterSideObstacleCollision()
  {
    if (obstaclesInRange.Count != 0)
    {
      if (nearestSideObstacleIndex != -1)
      {
        float margin = halfCarWidth + obstaclesInRange[nearestSideObstacleIndex].width / 2;
        float lateralDistance = Mathf.Clamp(Mathf.Abs(obstaclesInRange[nearestSideObstacleIndex].sideWeight) - margin, 0, float.MaxValue);
        // The step uses the raw side distance, not the gap: distance 2 with SIDE_MARGIN 1 gives
        // half the base increment before clamping.
        float mag = Mathf.Clamp(overtakeOffsetIncrement * Mathf.Abs(SIDE_MARGIN / Mathf.Abs(obstaclesInRange[nearestSideObstacleIndex].sideWeight)), overtakeOffsetIncrementMin, overtakeOffsetIncrementMax);
        float pL = NavigateTWaypoints.relativeLWPosition.x;
        float pR = NavigateTWaypoints.relativeRWPosition.x;
        float minMargin = sideMargin + halfCarWidth;
        if (obstaclesInRange[nearestSideObstacleIndex].inRight && lateralDistance < SIDE_MARGIN)
        {
          if (pL > minMargin && NavigateTWaypoints.RelativeWaypointPositionLeftOnCar.x > minMargin)
          {
            obstacleSidesAvoidOffset -= mag;
          }
        }
        else if(obstaclesInRange[nearestSideObstacleIndex].inLeft && lateralDistance < SIDE_MARGIN)
        {
          if (pR < -minMargin && NavigateTWaypoints.RelativeWaypointPositionRightOnCar.x < -minMargin)
          {
            obstacleSidesAvoidOffset += mag;
          }
        }
      }
      else
      {
        if (obstacleSidesAvoidOffset > backToLineIncrement)
        {
          obstacleSidesAvoidOffset -= backToLineIncrement;
        }
        else if (obstacleSidesAvoidOffset < -backToLineIncrement)
        {
          obstacleSidesAvoidOffset += backToLineIncrement;
        }
        else
        {
          obstacleSidesAvoidOffset = 0;
        }
      }
    }
    else
    {
      obstacleSidesAvoidOffset = 0;
    }
    obstacleSidesAvoidOffset = Mathf.Clamp(obstacleSidesAvoidOffset, -navigateTWaypoint.clampOffsetL, navigateTWaypoint.clampOffsetR);
    return obstacleSidesAvoidOffset;
  }

  /// <summary>
  /// obstacleAvoidOffset steers around the obstacle ahead; obstacleSidesAvoidOffset around
  /// obstacles alongside.
  /// </summary>
  private float obstacleAvoidOffset;
  private float obstacleSidesAvoidOffset;
  /// <summary>
  /// Indices into obstaclesInRange, -1 when none: nearest ahead, nearest colliding, nearest
  /// alongside.
  /// </summary>
  private int nearestObstacleIndex;
  private int nearestCollObstacleIndex;
  private int nearestSideObstacleIndex;
 
  public LayerMask obstacleLayer;
  /// <summary>
  /// Extra bounds on the total offset in getTargetPoint; AvoidObstacles relaxes them toward the
  /// float limits every call.
  /// </summary>
  float globalClampL = 0;
  float globalClampR = 0;
  private Transform shape;
  private Transform shape1;


  /// <summary>
  /// Lateral offset for the nearest obstacle ahead, using the group limits from MergeObstacles.
  /// Obstacles marked hitObject are steered toward; others are passed on the side the offset and
  /// free space favour, preferring a side with no car alongside.
  /// </summary>
  private float AvoidObstacles(int[] o)
  {
    float mOffLeftClamp;
    float mOffRightClamp;

    // Lerp toward float.MaxValue or MinValue with t = deltaTime makes the bounds huge within a
    // step, so they stop limiting the sum.
    globalClampR = Mathf.Lerp(globalClampR, float.MaxValue, Time.deltaTime);
    globalClampL = Mathf.Lerp(globalClampL, float.MinValue, Time.deltaTime);
    if(obstaclesInRange.Count > 0 && nearestObstacleIndex != -1 && obstaclesInRange.Count > nearestObstacleIndex)
    {
      float halfWidth = halfCarWidth;
      float overallMargin = SIDE_MARGIN + halfWidth + (halfWidth / 2);
      bool hasRightClamped = false;
      bool hasLeftClamped = false;
      float leftDistance = 0;
      float rightDistance = 0;
      float halfWidthObstacle = obstaclesInRange[nearestObstacleIndex].width/2;
      // waypointIndex was stored by GetBrake's scan; the edge waypoints there give the obstacles'
      // positions relative to each edge.
      int obstacleWaypoint = obstaclesInRange[nearestObstacleIndex].waypointIndex;
      int leftWaypointIndex = navigateTWaypoint.managerCurrentWaypointLeft[obstacleWaypoint];
      int rightWaypointIndex = navigateTWaypoint.managerCurrentWaypointRight[obstacleWaypoint];
      Vector3 osbtacle = navigateTWaypoint.waypoints[obstacleWaypoint].InverseTransformPoint(obstaclesInRange[nearestObstacleIndex].vars.MyTransform.position);
      int leftObstacleIndex = obstaclesInRange[nearestObstacleIndex].obstacleToLeftIndex != -1 ? obstaclesInRange[nearestObstacleIndex].obstacleToLeftIndex : nearestObstacleIndex;
      int rightObstacleIndex = obstaclesInRange[nearestObstacleIndex].obstacleToRightIndex != -1 ? obstaclesInRange[nearestObstacleIndex].obstacleToRightIndex : nearestObstacleIndex;
      Vector3 closestOnRight = navigateTWaypoint.waypointsRight[rightWaypointIndex].InverseTransformPoint(obstaclesInRange[leftObstacleIndex].vars.MyTransform.position);
      Vector3 closestOnLeft = navigateTWaypoint.waypointsLeft[leftWaypointIndex].InverseTransformPoint(obstaclesInRange[rightObstacleIndex].vars.MyTransform.position);
      // Acts only when the group lies between the two edges.
      if(closestOnLeft.x > 0 && closestOnRight.x < 0)
      {
        float clampRight = osbtacle.x - obstaclesInRange[leftObstacleIndex].width/2 - sideMargin - carWidth - SIDE_MARGIN;
        float clampLeft = osbtacle.x + obstaclesInRange[rightObstacleIndex].width/2 + sideMargin + carWidth + SIDE_MARGIN;
        if (hasLeftClamped)
        {
          globalClampL = clampLeft;
        }
        if (hasRightClamped)
        {
          globalClampR = clampRight;
        }
        leftDistance = Mathf.Abs(Mathf.Clamp(closestOnLeft.x - (halfWidthObstacle + sideMargin), 0, float.MaxValue));
        rightDistance = Mathf.Abs(Mathf.Clamp(closestOnRight.x + (halfWidthObstacle + sideMargin), float.MinValue, 0));
        // The step grows with closeness and falls with speed: base 0.01, distance 50, speed 20
        // gives 0.01·2·50/20 = 0.05, clamped to the maximum.
        float inc = Mathf.Clamp(overtakeOffsetIncrement * (100 / obstaclesInRange[nearestObstacleIndex].distanceWeight) * 50 / GetCarSpeed(), overtakeOffsetIncrementMin, overtakeOffsetIncrementMax);

        // Obstacles to hit: move toward the obstacle's side, stopping at its lateral position
        // relative to the back-to-line offset.
        if (obstaclesInRange[nearestObstacleIndex].vars.hitObject)
        {
          obstacleAvoidOffset += inc * Mathf.Sign(osbtacle.x);
          if (Mathf.Abs(obstacleAvoidOffset) > Mathf.Abs(osbtacle.x - offTrackOffsetX))
          {
            obstacleAvoidOffset = osbtacle.x - offTrackOffsetX;
          }
          return obstacleAvoidOffset;
        }
        else
        {
          float localCenter = osbtacle.x;
          float relativeCenter = NavigateTWaypoints.RelativeWaypointPositionSideways.x;
          float requiredDistance = (SIDE_MARGIN + halfWidth + halfWidthObstacle);
          float bSide = Mathf.Abs(localCenter - relativeCenter) - requiredDistance;
          float hSide = localCenter - relativeCenter;
          // Too close laterally to pass as things stand.
          if(bSide < requiredDistance || Mathf.Abs(obstaclesInRange[leftObstacleIndex].sideWeight) < requiredDistance || Mathf.Abs(obstaclesInRange[rightObstacleIndex].sideWeight)< requiredDistance)
          {
            hSide += obstaclesInRange[rightObstacleIndex].sideWeight;
            bool rightFree = o[1] == -1 || !opponentInRight[o[1]];
            bool leftFree = o[1] == -1 || !opponentInLeft[o[1]];
            // With hSide at or below 0: try the right with room and no car there, then the left,
            // then either side ignoring cars. Reversing direction starts with at least the maximum
            // step.
            if (hSide <= 0 && !hasRightClamped)
            {
              if (rightDistance > overallMargin && rightFree)
              {
                if (obstacleAvoidOffset <= 0)
                {
                  obstacleAvoidOffset += inc > overtakeOffsetIncrementMax ? inc : overtakeOffsetIncrementMax;
                }
                else
                {
                  obstacleAvoidOffset += inc;
                }
              }
              else if (leftDistance > overallMargin && !hasLeftClamped && leftFree)
              {
                if (obstacleAvoidOffset >= 0)
                {
                  obstacleAvoidOffset -= inc > overtakeOffsetIncrementMax ? inc : overtakeOffsetIncrementMax;
                }
                else
                {
                  obstacleAvoidOffset -= inc;
                }
              }
              else if (rightDistance > overallMargin)
              {
                if (obstacleAvoidOffset <= 0)
                {
                  obstacleAvoidOffset += inc > overtakeOffsetIncrementMax ? inc : overtakeOffsetIncrementMax;
                }
                else
                {
                  obstacleAvoidOffset += inc;
                }
              }
              else if (leftDistance > overallMargin && !hasLeftClamped)
              {
                if (obstacleAvoidOffset >= 0)
                {
                  obstacleAvoidOffset -= inc > overtakeOffsetIncrementMax ? inc : overtakeOffsetIncrementMax;
                }
                else
                {
                  obstacleAvoidOffset -= inc;
                }
              }
            }
            else if (hSide > 0 && !hasLeftClamped)
            {
              if (leftDistance > overallMargin && leftFree)
              {
                if (obstacleAvoidOffset >= 0)
                {
                  obstacleAvoidOffset -= inc > overtakeOffsetIncrementMax ? inc : overtakeOffsetIncrementMax;
                }
                else
                {
                  obstacleAvoidOffset -= inc;
                }
              }
              else if (rightDistance > overallMargin && !hasRightClamped && rightFree)
              {
                if (obstacleAvoidOffset <= 0)
                {
                  obstacleAvoidOffset += inc > overtakeOffsetIncrementMax ? inc : overtakeOffsetIncrementMax;
                }
                else
                {
                  obstacleAvoidOffset += inc;
                }
              }
              else if (leftDistance > overallMargin)
              {
                if (obstacleAvoidOffset >= 0)
                {
                  obstacleAvoidOffset -= inc > overtakeOffsetIncrementMax ? inc : overtakeOffsetIncrementMax;
                }
                else
                {
                  obstacleAvoidOffset -= inc;
                }
              }
              else if (rightDistance > overallMargin && !hasRightClamped)
              {
                if (obstacleAvoidOffset <= 0)
                {
                  obstacleAvoidOffset += inc > overtakeOffsetIncrementMax ? inc : overtakeOffsetIncrementMax;
                }
                else
                {
                  obstacleAvoidOffset += inc;
                }
              }
            }
          }
        }
      }else
      {
      // Group not between the edges: decay toward 0.
      if (obstacleAvoidOffset > backToLineIncrement)
      {
      	obstacleAvoidOffset -= backToLineIncrement;
      }
      else if (obstacleAvoidOffset < -backToLineIncrement)
      {
      	obstacleAvoidOffset += backToLineIncrement;
      }
      else
      {
      	obstacleAvoidOffset = 0;
      }
    }
  }
  else
  {
    // No obstacle ahead: the same decay.
    if (obstacleAvoidOffset > backToLineIncrement)
    {
      obstacleAvoidOffset -= backToLineIncrement;
    }
    else if (obstacleAvoidOffset < -backToLineIncrement)
    {
      obstacleAvoidOffset += backToLineIncrement;
    }
    else
    {
      obstacleAvoidOffset = 0;
    }
  }

  mOffLeftClamp = -navigateTWaypoint.clampOffsetL;
  mOffRightClamp = navigateTWaypoint.clampOffsetR;

  obstacleAvoidOffset = Mathf.Clamp(obstacleAvoidOffset, mOffLeftClamp, mOffRightClamp);

  // The side-obstacle offset is added after clamping, so the sum can exceed the track clamp.
  return obstacleAvoidOffset + steerFilterSideObstacleCollision();
}

  /// <summary>
  /// Lateral offset for passing opponent o[2]. It measures the room between that car and each edge,
  /// picks a side and steps the offset there; afterwards the offset is clamped to the track and,
  /// when the cars overlap sideways, to a band around the opponent.
  /// </summary>
  private float opponentOvertake(int[] o)
  {
    float ocatchdist1 = 0;
    float ocatchdist = 0;
    bool colliding = false;
    copHitBrakes = false;
    copTargetDist = 0;
    copCurrentTarget = null;
    if (opponentsQty != 0 && o[2] != -1)
    {
      float radius_mycar = halfCarWidth;
      float radius_opp = width[o[2]]/2;
      float margin = sideMargin + radius_mycar;
      float carFrontAwerenessR = carDepth + sideMargin;
      // Skipped for the flag carrier, when no new candidate was flagged, and before the start.
      if((flag == null || OpponentsVar[o[2]].transform != flag.transform) && opponentToOvertake && IRDSStatistics.canRace)
      {
          if ((OpponentsVar[o[2]].carInputs.Drivetrain || OpponentsVar[o[2]].isExternalCarPhysics) && OpponentsVar[o[2]].OnTrack)
          {
          // Free room between the opponent's body and the left and right track edges.
          ocatchdist1 = Mathf.Abs(Mathf.Clamp(OpponentsVar[o[2]].NavigateTWaypoints.RelativeWaypointPositionLeftOnCar.x - radius_opp, 0, float.MaxValue));
          ocatchdist = Mathf.Abs(Mathf.Clamp(OpponentsVar[o[2]].NavigateTWaypoints.RelativeWaypointPositionRightOnCar.x + radius_opp, float.MinValue, 0));
          opponentToOvertake = false;
          float oStep = 0;
          // Slow opponents get bigger steps: speed 0 gives 5 times the base increment, up to twice
          // the maximum.
          if(oppSpeed[o[2]] < 5)
          {
            oStep = Mathf.Clamp(overtakeOffsetIncrement * (5f/(oppSpeed[o[2]]+1)), overtakeOffsetIncrementMin, overtakeOffsetIncrementMax*2f);
          }
          else
          {
            oStep = overtakeOffsetIncrement;
          }

          float oLocCenter = OpponentsVar[o[2]].NavigateTWaypoints.RelativeWaypointPositionSideways.x;
          float localCenter = NavigateTWaypoints.RelativeWaypointPositionSideways.x;
          float requiredDist = (SIDE_MARGIN + halfCarWidth + (radius_opp < OpponentsVar[o[2]].halfCarWidth ? OpponentsVar[o[2]].halfCarWidth : radius_opp));
          // bChase below 0 means the lateral centres are closer than the required clearance.
          float bChase = Mathf.Abs(oLocCenter - localCenter) - requiredDist;
          float hChase = OpponentsVar[o[2]].NavigateTWaypoints.RelativeWaypointPositionSideways.x - NavigateTWaypoints.RelativeWaypointPositionSideways.x;

          if (bChase < 0)
          {
            colliding = true;
          }

          if(copTargetBehind)
          {
            oStep *= copAgressivenessMultiplier;
            resetTimer1 = 0;			
          }

          // Opponent just behind within copBrakeRange, nearly in line and moving: set
          // copHitBrakes.
          if(frontDistance[o[2]] < 0 && frontDistance[o[2]] > -copBrakeRange && Mathf.Abs(catchdist[o[2]]) < radius_mycar && OpponentsVar[o[2]].GetCarSpeed() > 5 && OnTrack)
          {
            copHitBrakes = true;
          }

          if (copTargetBehind)
          {
            overtakeOffsetX = OpponentsVar[o[2]].NavigateTWaypoints.RelativeWaypointPositionSideways.x;
            return overtakeOffsetX;
          }

          // Not enough lateral separation: step toward a side whose edge room exceeds car length
          // plus margin, trying first the side away from the opponent, the right when hChase is at
          // or below 0.
          if (bChase < radius_mycar || Mathf.Abs(catchdist[o[2]]) < requiredDist)
          {
            float pL = NavigateTWaypoints.relativeLWPosition.x;
            float pR = NavigateTWaypoints.relativeRWPosition.x;
            if (hChase <= 0)
            {
              if (ocatchdist > carFrontAwerenessR && pR < -margin && NavigateTWaypoints.RelativeWaypointPositionRightOnCar.x < -margin)
              {
                // Starting a pass on a near-stationary car jumps by at least the maximum step.
                if (overtakeOffsetX <= 0 && oppSpeed[o[2]] < 5)
                {
                  overtakeOffsetX += oStep > overtakeOffsetIncrementMax ? oStep : overtakeOffsetIncrementMax;
                }
                else
                {
                  overtakeOffsetX += oStep;
                }
                if (!isExternalCarPhysics)
                {
                  carInputs.soundController.overtakingRight = true;
                }
              }
              else if (ocatchdist1 > carFrontAwerenessR && pL > margin && NavigateTWaypoints.RelativeWaypointPositionLeftOnCar.x > margin)
              {
                if (overtakeOffsetX >= 0 && oppSpeed[o[2]] < 5)
                {
                  overtakeOffsetX -= oStep > overtakeOffsetIncrementMax ? oStep : overtakeOffsetIncrementMax;
                }
                else
                {
                  overtakeOffsetX -= oStep;
                }
                if (!isExternalCarPhysics)
                {
                  carInputs.soundController.overtakingLeft = true;
                }
              }
            }
            else
            {
              if (ocatchdist1 > carFrontAwerenessR && pL > margin && NavigateTWaypoints.RelativeWaypointPositionLeftOnCar.x > margin)
              {
                if (overtakeOffsetX >= 0 && oppSpeed[o[2]] < 5)
                {
                  overtakeOffsetX -= oStep > overtakeOffsetIncrementMax ? oStep : overtakeOffsetIncrementMax;
                }
                else
                {
                  overtakeOffsetX -= oStep;
                }
                if (!isExternalCarPhysics)
                {
                  carInputs.soundController.overtakingLeft = true;
                }
              }
              else if (ocatchdist > carFrontAwerenessR && pR < -margin && NavigateTWaypoints.RelativeWaypointPositionRightOnCar.x < -margin)
              {
                if (overtakeOffsetX <= 0 && oppSpeed[o[2]] < 5)
                {							
                  overtakeOffsetX += oStep > overtakeOffsetIncrementMax ? oStep : overtakeOffsetIncrementMax;
                }
                else
                {
                  overtakeOffsetX += oStep;
                }
                if (!isExternalCarPhysics)
                {
                  carInputs.soundController.overtakingRight = true;
                }
              }
            }
          }
          }
      }
      else
      {
        // No pass needed: decay the offset and clear the candidate once back on line.
        if (overtakeOffsetX > backToLineIncrement)
        {
          overtakeOffsetX -= backToLineIncrement;
        }
        else if (overtakeOffsetX < -backToLineIncrement)
        {
          overtakeOffsetX += backToLineIncrement;
        }
        else
        {
          overtakeOffsetX = 0;
          opponentToOvertake = false;
        }
      }
    }
    else        
    {
      // No candidate: decay, except in three-wide style once startTime is 10 or more, where the
      // offset is held.
      if (!threeWideStyle || startTime < 10)
      {
        if (overtakeOffsetX > backToLineIncrement)
        {
          overtakeOffsetX -= backToLineIncrement;
        }
        else if (overtakeOffsetX < -backToLineIncrement)
        {
          overtakeOffsetX += backToLineIncrement;
        }
      }
    }
    float mOffLeftClamp = -navigateTWaypoint.clampOffsetL;
    float mOffRightClamp = navigateTWaypoint.clampOffsetR;
    // Clamp: the track limits, narrowed to a band of margin1 plus SIDE_MARGIN around the opponent
    // when they overlap and it moves at 5 or more; a car alongside widens the band on that side by
    // a car width.
    if(o[2] != -1)
    {
      float oMOffLeftClamp = 0;
      float oMOffRightClamp = 0;
      float margin1 = width[o[2]] / 2 + halfCarWidth;
      if(OpponentsVar[o[2]].carInputs.Drivetrain || OpponentsVar[o[2]].isExternalCarPhysics)
      {
        if (colliding)
        {
          oMOffLeftClamp = OpponentsVar[o[2]].NavigateTWaypoints.RelativeWaypointPositionSideways.x - margin1 - SIDE_MARGIN;
          oMOffRightClamp = OpponentsVar[o[2]].NavigateTWaypoints.RelativeWaypointPositionSideways.x + margin1 + SIDE_MARGIN;
          if (OpponentsVar[o[2]].GetCarSpeed() < 5)
          {
            oMOffLeftClamp = mOffLeftClamp;
            oMOffRightClamp = mOffRightClamp;
          }
        }
        else
        {
          oMOffLeftClamp = mOffLeftClamp;
          oMOffRightClamp = mOffRightClamp;
        }
        if(o[1] != -1 && opponentInLeft[o[1]])
        {
          oMOffLeftClamp -= carWidth;
        }
        if (o[1] != -1 && opponentInRight[o[1]])
        {
          oMOffRightClamp += carWidth;
        }
        overtakeOffsetX = Mathf.Clamp(overtakeOffsetX, oMOffLeftClamp > mOffLeftClamp ? oMOffLeftClamp : mOffLeftClamp, oMOffRightClamp < mOffRightClamp ? oMOffRightClamp : mOffRightClamp);
      }
    }
    else
    {
      overtakeOffsetX = Mathf.Clamp(overtakeOffsetX, mOffLeftClamp, mOffRightClamp);
    }      
    return overtakeOffsetX;
  }



  /// <summary>
  /// Adds fuel at 8 per second of fixed time, 0.16 per call at a 0.02 step, and freezes the body
  /// except for vertical movement. Returns false with internal physics, true with external.
  /// </summary>
  bool fuelLoad()
  {
    bool ret = false;
    
    if (!isExternalCarPhysics)
    {
      drivetrain.fuelTankBody.mass += 8 * Time.fixedDeltaTime;//1=1liter=1kg
    }
    else
    {
      ret = true;
    }
    if (myBody.constraints != (RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotation))
    {
      myBody.constraints = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotation;
    }
    return ret;
  }

  /// <summary>
  /// One tick of a tyre change: the timer rises by 4·fixedDeltaTime per call, so at a 0.02 step a
  /// pitsTime of 15 takes about 188 calls. Returns true when done.
  /// </summary>
  bool tyreChange()
  {
   
    timerTyreChange += Time.fixedDeltaTime * 4;
    // First phase: place the lift under the car's centre slightly below the stall and enable its
    // collider.
    if (timerTyreChange < 1f)
    {
      if (myBody.constraints != (RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotation))
      {
        myBody.constraints = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotation;
      }
        carup.transform.position = new Vector3(center.transform.position.x, IRDSWPManager.waypointsPits[MyPit].position.y - 0.8f, center.transform.position.z);
        carup.transform.rotation = myTransform.rotation;
        carup.GetComponent<Collider>().enabled = true;
    }

    // During the first 3 timer units, raise the lift 0.05 per call until it passes the stall
    // height plus a wheel radius minus 0.3.
    if (timerTyreChange < 3 && carup.transform.position.y < IRDSWPManager.waypointsPits[MyPit].position.y - 0.5f + wheels[0].radius + 0.2f)
    {
      carup.transform.Translate(new Vector3(0, 0.05f, 0), Space.Self);
      carup.transform.position = new Vector3(center.transform.position.x, carup.transform.position.y, center.transform.position.z);
    }
    if (timerTyreChange > pitsTime)
    {
      if (!isExternalCarPhysics)
      {
        for (int i = 0; i < wheels.Length; i++)
        {
          // Fresh tyres on the selected axles: b[2] goes to 80 percent of its original value and
          // temperatures reset.
          if ((changeFrontTires && wheels[i].wheelPosition.StartsWith("F")) || (changeRearTires && wheels[i].wheelPosition.StartsWith("R")))
          {
            wheels[i].b[2] = (wheels[i].originalB2 * 0.8f);
            wheels[i].tyreTemp = 0;
            wheels[i].tyreHot = 0;
          }
        }
      }   
      // Releases the body and parks the lift at the origin with its collider off.
      myBody.constraints = RigidbodyConstraints.None;
      carInputs.SetCenterOfMass();
      carup.transform.position = new Vector3(0, 0, 0);
      carup.GetComponent<Collider>().enabled = false;
      return true;
    }
    return false;
  }

  /// <summary>
  /// Off track when the left edge point has a negative x or the right edge point a positive x as
  /// seen from the car.
  /// </summary>
  private void VerifyOnTrack()
  {
    if (navigateTWaypoint.RelativeWaypointPositionLeftOnCar.x < 0 || navigateTWaypoint.RelativeWaypointPositionRightOnCar.x > 0)
    {
      OnTrack = false;
    }
    else
    {
      OnTrack = true;
    }
  }

  /// <summary>
  /// Finishes the race once the lap count passes the total, or after lap 1 when the manager does
  /// not close races. A human car is handed to the AI, its back-to-line offset starting from its
  /// current lateral position.
  /// </summary>
  private void OnLapCompleted(int Lap)
  {
    if ((Lap > IRDSStatistics.totalLaps && !endRace) || (!waypointscharged.AutoClose && Lap > 1 && !endRace))
    {
      CorneringSpeedFactor = 0.8f;
      if (carInputs.carPilot)
      {
        offTrackOffsetX = navigateTWaypoint.RelativeWaypointPositionSideways.x;
      }
      carInputs.carPilot = false;
      endRace = true;
      if (!isExternalCarPhysics)
      {
        drivetrain.automaticClucth = true;
        drivetrain.automatic = false;
        carInputs.soundController.raceEnded = true;
      }
      IRDSStatistics.ForceStandingsUpdate();
      if (onRaceEnd != null)
      {
        onRaceEnd();
      }
      if (onRanceEndParameter != null)
      {
        onRanceEndParameter(this);
      }
    }
  }

  /*
  GeneralCalcuations:
      Calculates things such as Mass and Coefficient of Friction to decide the Acceleration of the AI.
  */
  private void GeneralCalculations()
  {
    // The step is 1/(speed·3.6·3): speed 10 gives about 0.0093; speed 0 gives infinity and so the
    // maximum.
    overtakeOffsetIncrement = Mathf.Clamp((1f / (carInputs.GetCarSpeed() * 3.6f * 3f)), overtakeOffsetIncrementMin, overtakeOffsetIncrementMax);

    mu = kFriction[0] * CorneringSpeedFactor;

    float gro = kFriction[1] * gravity;
    c = gro;
    if (!isExternalCarPhysics)
    {
      if (tireBrakeForce < c)
      {
        c = tireBrakeForce;
      }
      mass = myBody.mass + drivetrain.fuelTankBody.mass;
    }
    // d = (CA·(c/gravity) + CW)/mass, where c/gravity is the friction coefficient the braking
    // constant implies.
    d = ((CA * (c / gravity)) + CW) / mass;
               
    currentSpeedSqr = carInputs.GetCarSpeed() * carInputs.GetCarSpeed();
  }

  private void findIRDSWheelsPosition()
  {
    int i = 0;
    foreach (IRDSWheel w in wheels)
    {

      float wposx = center.transform.InverseTransformPoint(w.transform.position).x;
      float wposz = center.transform.InverseTransformPoint(w.transform.position).z;
      if (wposx < 0 && wposz > 0)
      {
        wheels[i].wheelPosition = "FL";
      }
      else if (wposx > 0 && wposz > 0)
      {
        wheels[i].wheelPosition = "FR";
      }
      else if (wposx < 0 && wposz < 0)
      {
        wheels[i].wheelPosition = "RL";
      }
      else if (wposx > 0 && wposz < 0)
      {
        wheels[i].wheelPosition = "RR";
      }
      i++;
    }
  }

  /// <summary>
  /// Measures the car: temporarily sets it to the origin with no rotation so the bounds from
  /// carInputs line up with local axes, creates a Center child at the bounds centre, stores the
  /// sizes and restores the pose.
  /// </summary>
  private void carSize()
  {
    Bounds bounds = carInputs.carSize;
    Quaternion bkup1 = myTransform.rotation;
    Vector3 bkup = myTransform.position; myTransform.rotation = Quaternion.Euler(Vector3.zero); myTransform.position = Vector3.zero;
    center = new GameObject().transform;
    center.transform.position = Vector3.zero;
    center.transform.eulerAngles = Vector3.zero;
    center.transform.position = bounds.center;
    center.transform.parent = myTransform;
    center.name = "Center";
    carDepth = bounds.size.z;
    carWidth = bounds.size.x;
    carHeight = bounds.size.y;
    halfCarWidth = carWidth / 2;
    halfCarDepth = carDepth / 2;
    myTransform.rotation = bkup1;
    myTransform.position = bkup;
  }

  /// <summary>
  /// Catmull-Rom spline through pts; the first and last points only shape the ends. With 6 points
  /// there are 3 sections, and t 0.5 falls in section 1 at u 0.5.
  /// </summary>
  Vector3 Interp(float t, Vector3[] pts)
  {
    int numSections = pts.Length - 3;
    int curPt = Mathf.Min(Mathf.FloorToInt(t * numSections), numSections - 1);
    float u = t * numSections - curPt;

    Vector3 a = pts[curPt];
    Vector3 b = pts[curPt + 1];
    Vector3 c = pts[curPt + 2];
    Vector3 d = pts[curPt + 3];

    return .5f * ((-a + 3f * b - 3f * c + d) * (u * u * u) + (2f * a - 5f * b + 4f * c - d) * (u * u) + (-a + c) * u + 2f * b);
  }

  private void getWaypointsPits()
  {
    DestroyImmediate(GameObject.Find("PitLine_" + myTransform.GetInstanceID().ToString()));
    GameObject pitlineH = new GameObject("PitLine_" + myTransform.GetInstanceID().ToString()) as GameObject;
    IRDSManager manager = FindObjectOfType(typeof(IRDSManager)) as IRDSManager;
    if (manager)
    {
      pitlineH.transform.parent = manager.transform;
    }

    Transform[] pitWaypoints = GameObject.Find("WaypointsPit").GetComponentsInChildren<Transform>();

    for (int i = 1; i < pitWaypoints.Length; i++)
    {
      if (i + 1 < pitWaypoints.Length)
      {
        pitWaypoints[i].transform.LookAt(pitWaypoints[i + 1]);
      }
    }

    int E = IRDSWPManager.pitEntrance;
    int X = IRDSWPManager.pitExit;
    int N1 = IRDSWPManager.numsegmentsPit;
    pts = new Vector3[pitWaypoints.Length + 2];

    for (int i = 0; i < pitWaypoints.Length - 1; i++)
    {
      Vector3 pos = pitWaypoints[i].localPosition;
      if (i == pitNumber)
      {
        pitWaypoints[i].Translate(IRDSWPManager.pitoffset, 0, 0);
        pts[i + 1] = pitWaypoints[i].position;
      }
      else
      {
        pts[i + 1] = pitWaypoints[i].position;
      }
      pitWaypoints[i].localPosition = pos;
    }
    pts[0] = navigateTWaypoint.waypoints[E].position;
    pts[1] = navigateTWaypoint.waypoints[E].position;
    pts[pts.Length - 1] = navigateTWaypoint.waypoints[X].position;
    pts[pts.Length - 2] = navigateTWaypoint.waypoints[X].position;
    int timesT = 0;
    for (int j = 0; j < N1; j++)
    {
      float t = j / (float)N1;

      int cpT = Mathf.Min(Mathf.FloorToInt(t * (pts.Length - 3)), pts.Length - 3 - 1);
      Vector3 pit = Interp(t, pts);

      GameObject wpp = new GameObject("WaypointPit_" + j) as GameObject;
      if (cpT == pitNumber && timesT == 0)
      {
        MyPit = j;
        timesT++;
      }

      wpp.transform.position = pit;
      wpp.transform.parent = pitlineH.transform;
    }
    DestroyImmediate(GameObject.Find("PitLine_" + myTransform.GetInstanceID().ToString()));
    if (carInputs.carPilot)
    {
      IRDSWPManager.waypointsPits[MyPit].gameObject.AddComponent<BoxCollider>();
      IRDSWPManager.waypointsPits[MyPit].gameObject.GetComponent<BoxCollider>().size = new Vector3(1.0f, 1.0f, 1.0f);
      IRDSWPManager.waypointsPits[MyPit].gameObject.GetComponent<BoxCollider>().size = new Vector3(carWidth, carHeight, carDepth);
      IRDSWPManager.waypointsPits[MyPit].gameObject.GetComponent<BoxCollider>().center = new Vector3(manager.waypointsManager.pitoffset1, -50f, 0);
      IRDSWPManager.waypointsPits[MyPit].gameObject.GetComponent<BoxCollider>().isTrigger = true;
    }
  }

  public void IRDSWheelsCenter(Transform[] frontWheels)
  {
    if (frontWheels == null || frontWheels.Length == 0)
    {
      return;
    }
    Quaternion bkup1 = myTransform.rotation;
    Vector3 bkup = myTransform.position;
    myTransform.rotation = Quaternion.Euler(Vector3.zero);
    myTransform.position = Vector3.zero;
    Vector3 frontRendererBounds = Vector3.zero;
    frontRendererBounds = frontWheels[0].position;
    Bounds frontAxleBounds = new Bounds(frontRendererBounds, Vector3.zero);
    wheelsCenter = new GameObject();
    wheelsCenter.transform.position = Vector3.zero;
    wheelsCenter.transform.eulerAngles = Vector3.zero;
    foreach (Transform t in frontWheels)
    {
      Renderer[] renderers = t.GetComponentsInChildren<Renderer>();
      foreach (Renderer gameObjectRenderer in renderers)
      {
        frontAxleBounds.Encapsulate(gameObjectRenderer.bounds);
      }
    }
    wheelsCenter.transform.position = new Vector3(0, frontAxleBounds.center.y, frontAxleBounds.center.z);
    wheelsCenter.transform.parent = myTransform;
    wheelsCenter.name = "FrontIRDSWheelsCenter";
    myTransform.rotation = bkup1;
    myTransform.position = bkup;
  }

  private void getOpponentWidth(int i)
  {
    float alineacion = Mathf.Abs(Vector3.Dot(navigateTWaypoint.waypoints[navigateTWaypoint.currentWaypointS].forward, OpponentsVar[i].myTransform.forward));
    width[i] = Mathf.Abs(OpponentsVar[i].carWidth * alineacion + OpponentsVar[i].carDepth * (1-alineacion));
  }

  private void GetOpponents()
  {
    OpponentsVar = new List<IRDSCarControllerAI>();
    opponentsQty = 0;
    if (IRDSMonobehaviorSingleton<IRDSManager>.Instance.OpponentsVar.Count != 0)
    {
      foreach (IRDSCarControllerAI oo in IRDSMonobehaviorSingleton<IRDSManager>.Instance.OpponentsVar)
      {
        if (gameObject.GetInstanceID() != oo.gameObject.GetInstanceID())
        {
          if (oo.playerNumber == 0)
          {
            player1IndexDAC = opponentsQty;
          }
          if (oo.carInputs.Drivetrain || oo.isExternalCarPhysics)
          {
            OpponentsVar.Add(oo);
          }
          opponentsQty++;
        }
      }
    }
  }

  public void TimerStart()
  {
    startTime = Time.time;
  }

  public void UpdateEllapsedTime()
  {
    EllapsedTime = Time.time - startTime;
    if (IRDSMonobehaviorSingleton<IRDSManager>.Instance.mainManager.Count != 0)
    {
      if (!carInputs.GetCarPilot() || autoSteering)
      {
        SubTrackChoose();
      }
    }
  }

  private void GetFriction()
  {
    float minim = float.MaxValue;
    float minimF = float.MaxValue;
    kFriction[0] = 0; kFriction[1] = 0;
    tireSlipAngle = false;
    tireSlipRatio = false;
    float totalMass = 0;

    for (int i = 0; i < wheels.Length; i++)
    {
      totalMass += wheels[i].GetNormalForce();
      tireSlipAngle = Mathf.Abs(wheels[i].UnitSlip + wheels[i].UnitAngle) > 1 || tireSlipAngle;
      tireSlipRatio = Mathf.Abs(wheels[i].UnitSlip + wheels[i].UnitAngle) > 0.3f || tireSlipRatio;
     if (!doitOnce)
     {


      float fricMass = wheels[i].massFraction * myBody.mass * gravity * 0.001f;
      float kinFComponent = wheels[i].b[1] * fricMass + wheels[i].b[2];
      float uFriction = 1f;
      if (wheels[i].GetHit().collider != null && wheels[i].GetHit().collider.sharedMaterial != null)
      {
        uFriction = wheels[i].GetHit().collider.sharedMaterial.dynamicFriction; //map to wet or dry
      }
      
      float totalTrac1 = kinFComponent * fricMass * uFriction;
      float maxTrac1 = (wheels[i].a[1] * fricMass + wheels[i].a[2]) * fricMass * uFriction;
      kFriction[1] += totalTrac1 / (fricMass * 1000f);
      kFriction[0] = maxTrac1 / (fricMass * 1000f);
      if (kFriction[0] < minim && kFriction[0] != 0)
      {
        minim = kFriction[0];
      } 
     }
      else
      {
        kFriction[1] += wheels[i].friction1;
        kFriction[0] = wheels[i].friction;
        if (kFriction[0] < minim && kFriction[0] != 0)
        {
          minim = kFriction[0];
        }
      }

      tireBrakeForce += wheels[i].brakeFrictionTorque/wheels[i].radius / Mathf.Max(wheels[i].radius/wheels[i].inertia/0.09f, 0.95f);
      tyreWear = wheels[i].b[2];
      if (tyreWear < minimF)
      {
        minimF = tyreWear;

      }

    }
    tireBrakeForce /= mass;
    kFriction[1] /= wheels.Length;
    kFriction[0] = minim;
    tyreWear = minimF;
  }

  private void Check_If_Car_Is_Flipped()
  {
    if (alwaysRespawn)
    {
     if (!isPitting && IRDSStatistics.GetCanRace() && ((carInputs.GetCarSpeed() < 1 && !endRace) || (myTransform.localEulerAngles.z > 80 && myTransform.localEulerAngles.z < 280)))
     {
        resetTimer += Time.deltaTime;
      }
      else
      {
        resetTimer = 0;
      }
    }
    else
    {
      if (myTransform.localEulerAngles.z > 80 && myTransform.localEulerAngles.z < 280)
      {
        resetTimer += Time.deltaTime;

      }
      else
      {
        resetTimer = 0;
      }
    }
    if (resetTimer > resetTime)
    {
        FlipCar();
        if(alwaysRespawn)
        {
            myBody.velocity = myTransform.forward * respawnSpeed;
        }
    }
  }

  public bool FlipCar()
  {
    bool ret = CheckFlipCar();
    if(onRespawn != null)
    {
        onRespawn();
    }
    return ret;
  }

  private bool CheckFlipCar()
  {
    Vector3 respawnVector = Vector3.zero;
    if (respawnAtWP)
    {
     if(navigateTWaypoint.onPits)
     {
      respawnVector = IRDSWPManager.waypointsPits[navigateTWaypoint.currentWaypointPit].position + Vector3.up * respawnHeight;
     }else if(navigateTWaypoint.currentWaypointS > 0)
     {
      respawnVector = navigateTWaypoint.waypoints[(navigateTWaypoint.currentWaypointS)].position + Vector3.up * respawnHeight;
     }else
     {
      respawnVector = navigateTWaypoint.waypoints[(navigateTWaypoint.currentWaypointS + navigateTWaypoint.waypoints.Count-1)].position + Vector3.up * 0.5f;
     }
    }
    else
    {
     respawnVector = myTransform.position + Vector3.up * respawnHeight;
    }
    bool isTrue = true;

    while (isTrue)
    {
       RaycastHit[] hits = Physics.SphereCastAll(respawnVector + Vector3.up * 5f, carDepth * 1.2f, -Vector3.up, 10 + respawnHeight);
       bool fail = false;

       for (int i = 0; i < hits.Length; i++)
       {
        if (hits[i].collider.transform.root.CompareTag("Player") && hits[i].collider.transform.root != myTransform)
        {
          fail = true;
        }
      }

      if (fail)
      {
        resetTimer = resetTime-0.1f;
        Stucked = false;
        return false;
      }
      else
      {
        isTrue = false;
      }
    }

    myTransform.position = respawnVector;

    if(carInputs.trailer != null)
    {
      carInputs.trailer.transform.parent = myTransform;
      carInputs.trailer.transform.localRotation = Quaternion.identity;
    }

    if (navigateTWaypoint)
    {
       if(navigateTWaypoint.onPits)
       {
          myTransform.rotation = Quaternion.LookRotation(IRDSWPManager.waypointsPits[navigateTWaypoint.currentWaypointPit].forward);
       }else if(navigateTWaypoint.currentWaypointS > 0)
       {
          myTransform.rotation = Quaternion.LookRotation(navigateTWaypoint.waypoints[(navigateTWaypoint.currentWaypointS)].forward);
       }else
       {
          myTransform.rotation = Quaternion.LookRotation(navigateTWaypoint.waypoints[(navigateTWaypoint.currentWaypointS + navigateTWaypoint.waypoints.Count-1)].forward);
       }
     
    }
    else
    {
      myTransform.rotation = Quaternion.LookRotation(myTransform.forward);
    }
    myBody.velocity = Vector3.zero;
    myBody.angularVelocity = Vector3.zero;
    resetTimer = 0;
    resetTimer1 = 0;
    Stucked = false;
    inputTorque = 0;
    if (!isExternalCarPhysics)
    {
      drivetrain.gearWanted = 2;
      drivetrain.gear = 2;
    }else
    {
      carInputs.targetGearExtarnelPhysics = 2;
    }
  
        offTrackOffsetX = 0;
        overtakeOffsetX = 0;
        oppSideCollisionOffsetX = 0;
        trackSidesOffsetX = 0;
    if(carInputs.trailer != null)
    {
      carInputs.trailer.transform.parent = null;
    }
    return true;
    
  }

  public void RespawnAtWaypoint(int waypointToRespawn, bool useRelativePosition, bool resetSpeedToZero)
  {
    Vector3 respawnVector = Vector3.zero;

    if(waypointToRespawn < 0)
    {
      waypointToRespawn = 0;
    }    
    
    if(waypointToRespawn >= navigateTWaypoint.waypoints.Count)
    {
      waypointToRespawn = navigateTWaypoint.waypoints.Count - 5;
    }

    respawnVector = navigateTWaypoint.waypoints[(waypointToRespawn)].position + Vector3.up * respawnHeight;
    
    if(useRelativePosition)
    {
      respawnVector += navigateTWaypoint.waypoints[(waypointToRespawn)].right * navigateTWaypoint.RelativeWaypointPositionSideways.x;
    }
    else
    {
        overtakeOffsetX = 0;
        oppSideCollisionOffsetX = 0;
        trackSidesOffsetX = 0;
        offTrackOffsetX = 0;
    }

      bool isTrue = true;

      while (isTrue)
      {
        RaycastHit[] hits = Physics.SphereCastAll(respawnVector + Vector3.up * 5f, carDepth*1.2f, -Vector3.up, 10 + respawnHeight);
        bool fail = false;

        for (int i = 0; i < hits.Length; i++)
        {
          if (hits[i].collider.transform.root.CompareTag("Player") && hits[i].collider.transform.root != myTransform)
          {
           fail = true;
         }
       }

       if (fail)
       {
        resetTimer = resetTime - 0.1f;
        Stucked = false;
        return;
      }
      else
      {
        isTrue = false;
      }
    }

    myTransform.position = respawnVector;

    if(carInputs.trailer != null)
    {
      carInputs.trailer.transform.parent = myTransform;
      carInputs.trailer.transform.localRotation = Quaternion.identity;
    }
    if (navigateTWaypoint)
    {
      myTransform.rotation = Quaternion.LookRotation(navigateTWaypoint.waypoints[(waypointToRespawn)].forward);
    }

    if(resetSpeedToZero)
    {
      myBody.velocity = Vector3.zero;
      myBody.angularVelocity = Vector3.zero;
      if (!isExternalCarPhysics)
      {
        drivetrain.gearWanted = 2;
        drivetrain.gear = 2;
      }
      else
      {
        carInputs.targetGearExtarnelPhysics = 2;
      }
    }
    else
    {
      myBody.velocity = myTransform.forward * GetCarSpeed();
    }
  
    navigateTWaypoint.previousWaypointSteer = navigateTWaypoint.previousWaypoint = navigateTWaypoint.currentWaypointB = navigateTWaypoint.currentWaypointS = waypointToRespawn;

    navigateTWaypoint.currentWaypoint = navigateTWaypoint.currentWaypointS + 2 < navigateTWaypoint.waypoints.Count ? navigateTWaypoint.currentWaypointS + 2 : 2;
    navigateTWaypoint.currentWaypointLeftOnCar = navigateTWaypoint.managerCurrentWaypointLeft[navigateTWaypoint.currentWaypointS];
    navigateTWaypoint.currentWaypointRightOnCar = navigateTWaypoint.managerCurrentWaypointRight[navigateTWaypoint.currentWaypointS];
    navigateTWaypoint.currentWaypointLeft = navigateTWaypoint.managerCurrentWaypointLeft[navigateTWaypoint.currentWaypoint];
    navigateTWaypoint.currentWaypointRight = navigateTWaypoint.managerCurrentWaypointRight[navigateTWaypoint.currentWaypoint];

    if(carInputs.trailer != null)
    {
      carInputs.trailer.transform.parent = null;
    }
  }

  public void EnableSpeedRestriction(int firstWaypoint, int lastWaypoint, bool flag, float speedLimit)
  {
    firstWaypointSpdRest = firstWaypoint;
    lastWaypointSpdRest = lastWaypoint;
    spdLimit = speedLimit;
  }

  public void DisableSpeedRestriction()
  {
    firstWaypointSpdRest = 0;
    lastWaypointSpdRest = 0;
    spdLimit = 0;
  }

  /// <summary>
  /// Formats a time in seconds as a clock string.
  /// </summary>
  /// <param name="ellapsedTime">The time of our (this) car in seconds.</param>
  public string timeFormat(float ellapsedTime)
  {
   int day = 0;
   int hour = 0;
   int minute = 0;
   int seconds = 0;
   int miliseconds = 0;
   float tiempito;
   
   tiempito = ellapsedTime;
   
   hour = (int)(Mathf.Floor(tiempito / 3600));
   minute = (int)(Mathf.Floor((tiempito - (hour * 3600)) / 60));
   seconds = (int)(Mathf.Floor(tiempito - (hour * 3600) - (minute * 60)));
   miliseconds = (int)(Mathf.Floor((tiempito - (hour * 3600) - (minute * 60) - seconds) * 1000));
   string tiempo1 = null;
   if (day == 0)
   {
     tiempo1 = string.Format("{0:00}:{1:00}:{2:00}:{3:000}", hour, minute, seconds, miliseconds);
   }
   if (hour == 0)
   {
     tiempo1 = string.Format("{0:00}:{1:00}:{2:000}", minute, seconds, miliseconds);
   }
   else if (day != 0)
   {
     tiempo1 = string.Format("{0:00}:{1:00}:{2:00}:{3:00}:{4:000}", day, hour, minute, seconds, miliseconds);
   }
   return tiempo1;
 }

 public void UpdateOppQuantity()
 {
  try // Esto se ejecuta cuando un coche empieza una carrera
  {
   opponentsQty = IRDSMonobehaviorSingleton<IRDSManager>.Instance.OpponentsVar.Count - 1;
   width = new float[opponentsQty];
   opponentInRight = new bool[opponentsQty];
   opponentInLeft = new bool[opponentsQty];
   opponentInFront = new bool[opponentsQty];
   opponentColl = new bool[opponentsQty];
   overTakeOP = new bool[opponentsQty];
   catchdist = new float[opponentsQty];
   frontDistance = new float[opponentsQty];
   oppSpeed = new float[opponentsQty];
   sidedist = new float[opponentsQty];
   lastOvertakeTime = new float[opponentsQty];
  }
  catch
  {
    Debug.Log ("Ha fallado en update");
  }
}

    //Select Main/SubTrack type.
    private void SubTrackChoose() {
        int subTrackType = 0;
        int subTrackBy = 0;

        switch (subTrackChoosedMode) {
            case SubTrackChooseModes.All:    
                subTrackBy = UnityEngine.Random.Range(0, 4);
                break;
            case SubTrackChooseModes.Fastest:
                subTrackBy = 1;
                break;
            case SubTrackChooseModes.Randomly:
                subTrackBy = 0;
                break;
            case SubTrackChooseModes.Shortest:
                subTrackBy = 2;
                break;                                                              
            case SubTrackChooseModes.Fastest_and_Shortest:
                subTrackBy = 3;
                break;
        }

        switch (subTrackBy) {
            case 0: //Randomly:
                subTrackType = UnityEngine.Random.Range(0, IRDSMonobehaviorSingleton<IRDSManager>.Instance.mainManager.Count+1);
                break;

            case 1: //fastest:
                if (NavigateTWaypoints.currentTrack == 0) {
                    float maxvar = float.Epsilon;
                    for (int j = 0; j < IRDSMonobehaviorSingleton<IRDSManager>.Instance.mainManager.Count; j++) {
                        if (IRDSMonobehaviorSingleton<IRDSManager>.Instance.mainManager[j].avarageRadiusForSpeedSubTrack > maxvar) {
                            if (IRDSMonobehaviorSingleton<IRDSManager>.Instance.mainManager[j].avarageRadiusForSpeedSubTrack > IRDSMonobehaviorSingleton<IRDSManager>.Instance.mainManager[j].avarageRadiusForSpeedMainTrack) {
                                maxvar = IRDSMonobehaviorSingleton<IRDSManager>.Instance.mainManager[j].avarageRadiusForSpeedSubTrack;
                                subTrackType = j + 1;
                            }
                        }
                    }
                }
                break;

            case 2: //shortest:
                float minvar1 = float.MaxValue;
                if (NavigateTWaypoints.currentTrack == 0) {
                    for (int j = 0; j < IRDSMonobehaviorSingleton<IRDSManager>.Instance.mainManager.Count; j++) {
                        if (IRDSMonobehaviorSingleton<IRDSManager>.Instance.mainManager[j].myTotalDistance < minvar1) {							
                            if (IRDSMonobehaviorSingleton<IRDSManager>.Instance.mainManager[j].myTotalDistance < IRDSWPManager.SegmentDistanceFromStart[waypointscharged.waypointsSerialized.Count - 1])
                            {
                                minvar1 = IRDSMonobehaviorSingleton<IRDSManager>.Instance.mainManager[j].myTotalDistance;
                                subTrackType = j + 1;
                            }
                        }
                    }
                }
                break;

            case 3: //fastestShortest:
                if (NavigateTWaypoints.currentTrack == 0) {
                    float minvar = float.MaxValue;
                    for (int j = 0; j < IRDSMonobehaviorSingleton<IRDSManager>.Instance.mainManager.Count; j++) {
                        float tvar = (IRDSMonobehaviorSingleton<IRDSManager>.Instance.mainManager[j].myTotalDistance / IRDSMonobehaviorSingleton<IRDSManager>.Instance.mainManager[j].avarageRadiusForSpeedSubTrack);
                        float tvar1 = (waypointscharged.SegmentDistanceFromStart1[IRDSMonobehaviorSingleton<IRDSManager>.Instance.mainManager[j].myRealMainTrackEndWaypoint] - waypointscharged.SegmentDistanceFromStart1[IRDSMonobehaviorSingleton<IRDSManager>.Instance.mainManager[j].myRealMainTrackInitialWaypoint]) / IRDSMonobehaviorSingleton<IRDSManager>.Instance.mainManager[j].avarageRadiusForSpeedMainTrack;
                        if (tvar < minvar && tvar < tvar1) {
                            minvar = IRDSMonobehaviorSingleton<IRDSManager>.Instance.mainManager[j].SegmentDistanceFromStart1[IRDSMonobehaviorSingleton<IRDSManager>.Instance.mainManager[j].numSegments - 1] / IRDSMonobehaviorSingleton<IRDSManager>.Instance.mainManager[j].avarageRadiusForSpeedSubTrack;														
                            subTrackType = j + 1;
                        }
                    }
                }
                break;                
            
        }
        NavigateTWaypoints.nextTrack = subTrackType;
    }

  /*
    UpateOppVarsQty:
        This will update all the Opponents Array values with the correct amount of opponents.
    
    */
    public void UpdateOppVarsQty() {

      opponentColl = new bool[OpponentsVar.Count];
      opponentInLeft = new bool[OpponentsVar.Count];
      opponentInRight = new bool[OpponentsVar.Count];
      opponentInFront = new bool[OpponentsVar.Count];
      width = new float[OpponentsVar.Count];
      overTakeOP = new bool[OpponentsVar.Count];
      catchdist = new float[OpponentsVar.Count];
      frontDistance = new float[OpponentsVar.Count];
      oppSpeed = new float[OpponentsVar.Count];
      sidedist = new float[OpponentsVar.Count];
      lastOvertakeTime = new float[OpponentsVar.Count];

        if (opponentsQty < OpponentsVar.Count) {
          opponentsQty = OpponentsVar.Count;
        }
    }

    //Debug.DrawRay for Trigger boxes
    void RenderVolume(Vector3 p1, Vector3 p2, float radius, Vector3 dir, float distance)
    {
        if (!shape)
        {
        Debug.Log("Creating Cube 2");
        shape = GameObject.CreatePrimitive(PrimitiveType.Cube).transform;
        shape.name = "Cube2";
        shape.GetComponent<BoxCollider>().isTrigger = true;
        Destroy(shape.GetComponent<BoxCollider>());
      }
      
      Vector3 scaleV = new Vector3();
      float magicNumber = 2 * radius;
      scaleV.x = magicNumber;
      scaleV.y = Vector3.Distance(p2, p1) + magicNumber;
      scaleV.z = distance + magicNumber;
      shape.localScale = scaleV;    
      shape.position = (p1 + p2 + (dir.normalized * distance)) / 2;
      shape.rotation = Quaternion.LookRotation(dir, p2 -p1);
      shape.GetComponent<Renderer>().enabled = true;
    }

    void RenderVolume1(Vector3 p1, Vector3 p2, float radius, Vector3 dir, float distance)
    {
        if (!shape1)
        {
        Debug.Log("Creating Cube 1");
        shape1 = GameObject.CreatePrimitive(PrimitiveType.Cube).transform;
        shape1.name = "Cube1";
        shape1.GetComponent<BoxCollider>().isTrigger = true;
        Destroy(shape1.GetComponent<BoxCollider>());
      }
      
      Vector3 scaleV = new Vector3();
      float magicNumber = 2 * radius;
      scaleV.x = magicNumber;
      scaleV.y = Vector3.Distance(p2, p1) + magicNumber;
      scaleV.z = distance + magicNumber;
      shape1.localScale = scaleV;    
      shape1.position = (p1 + p2 + (dir.normalized * distance)) / 2;
      shape1.rotation = Quaternion.LookRotation(dir, p2 -p1);
      shape1.GetComponent<Renderer>().enabled = true;
    }

    void HideVolume()
    {
      if(shape)
      shape.GetComponent<Renderer>().enabled = false;
    }
    }
    }
