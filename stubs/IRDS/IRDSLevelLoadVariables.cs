// Stand-in for iRDS's IRDSLevelLoadVariables: the race set-up of a level that IRDSPlaceCars, the AI and the cameras read (cars and where they load from, AI drivers and skill levels, players, laps, race mode and start, respawn, cops, damage, nitro, labels).
using System.Collections.Generic;
using UnityEngine;
using IRDS;
using IRDS.Game;

public class IRDSLevelLoadVariables : IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>
{
    public enum RaceStartType { Standing, Rolling }

    [System.Serializable]
    public class IRDSCarsPaths
    {
        public bool enabled = true, enabledForPlayers = true, enabledForAI = true;
        public List<string> preloadedCarsPath = new List<string>();
    }

    [System.Serializable]
    public class CarDriver
    {
        public string driverName = "";
        public string car = "";
        public Color carColor = Color.white;
        public bool randomCarNumber = true;
        public string carNumber = "0";
        public int gridPosNumber;
        public bool useOwnSettings;
        public DriversSettings driverSettings = new DriversSettings();
    }

    public IRDSManager.RaceModes raceModes = IRDSManager.RaceModes.Race;
    public RaceStartType raceStartType = RaceStartType.Standing;
    public int laps = 3;
    public bool startRaceManually;
    public bool instantiateCarsManually;
    public bool AIcarDemo;
    public float lapCounterWidth = 50f;
    public float rollingStartSpeedRestriction = 20f, rollingStartInitialSpeed = 15f;
    public bool lastManStandingIsByTime;
    public float lastManStandingCounterTime = 30f;
    public bool disableRacingLine;
    public bool initialPreviewOnRace;
    public float initialViewSpeed = 50f;
    public bool dnfCarsOnOtherLayer;
    public int dnfLayer;

    public string[] carsFolders = new string[0];
    public GameObject[] CarsForRace = new GameObject[0];
    public bool preloadCarsEnabled;
    public List<IRDSCarsPaths> preloadedCarsPath = new List<IRDSCarsPaths>();
    public bool uniqueAICars, uniquePlayersCars;
    public Shader[] carShader = new Shader[0];
    public string[] shaderColorPropertyName = new string[0];
    public Color[] carAiColors = new Color[0];
    public int carNumberMin = 1, carNumberMax = 99;
    public bool playerRandomCarNumber = true;
    public bool addDriverNamesOnTopOfCars;
    public GameObject driverNameslabel;
    public Vector3 labelOffset = new Vector3(0f, 0.5f, 0f);

    public int numberOfAiCars = 5;
    public string[] driversNames = { "Driver 1", "Driver 2", "Driver 3", "Driver 4", "Driver 5" };
    public bool assignCarsToAIDrivers;
    public List<CarDriver> carsDrivers = new List<CarDriver>();
    public DriversSettings[] driverSettings = { new DriversSettings() };
    public int levelOfAICarsMin, levelOfAICarsMax;
    public bool enableDAC;
    public bool randomGrid = true, randomGridAI = true;
    public bool threeWideStyle;
    public IRDSPlayerSettings firstPlayerSettings = new IRDSPlayerSettings();
    public IRDSPlayerSettings[] otherPlayers = new IRDSPlayerSettings[0];

    public bool respwanActive = true, respawnAtWP = true;
    public float respawnTime = 3f, unstuckTime = 1f, respawnHeight = 0.5f, respawnSpeed = 15f, respawnOutOfLimitMaxDistance = 50f;
    public bool alwaysRespawnAI, alwaysRespawnPlayers;
    public bool disableDamage;
    public float fuelComsumptionMultiplier = 1f;
    public bool activateNitro = true, activateNitroForAI = true, activateNitroForPlayers = true;
    public bool overrideNitroInputAI, overrideNitroInputPlayer;

    public bool activateCopMode;
    public int numberOfCops;
    public bool dontAddCops = true;
    public bool spawnCopsAtRandomPos;
    public bool useRandomCopCarsColors;
    public string[] copCarsFolders = new string[0];
    public GameObject[] copsForRace = new GameObject[0];
    public List<IRDSCarsPaths> preloadedCopsCarsPath = new List<IRDSCarsPaths>();
    public float agresivenessMultiplier = 1f, copBrakeRange = 10f, copPatrolSpeed = 27f, copLockOnDistance = 5f;
    public GameObject flag;
    public int flagInitialWaypoint;
    public float captureTheFlagHitStrength = 1f;
}
