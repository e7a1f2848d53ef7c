/*
 * Spawns and configures the race cars for a level from the IRDSLevelLoadVariables singleton, and
 * keeps the IRDSManager, IRDSStatistics and camera opponent lists in step when cars are added or
 * removed during play. PlaceCarsAutomatically runs from Awake and from
 * RestartRaceAutoPositionCarsOnGrid. It copies level settings into the manager singletons, sizes
 * the race in SetMaxCars, loads candidate prefabs or resource paths and draws a slot order into
 * randomPos. It then instantiates human cars first and AI or cop cars after them, each tuned by
 * loadAI. Grid slot k is gridPositions[k + 1], since index 0 is the container itself.
 */
using IRDS.AI;
using IRDS.Camara;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
namespace IRDS.Game {
	/// <summary>
	/// Placement reads the level settings, manager, waypoint manager, statistics and camera through
	/// their Instance properties during Awake, and writes several values back into the shared level
	/// settings as it goes.
	/// </summary>
	public class IRDSPlaceCars : IRDSMonobehaviorSingleton<IRDSPlaceCars> {
		/// <summary>
		/// Counts human cars placed so far and doubles as the index of the next player: 0 is
		/// firstPlayerSettings, n is otherPlayers[n - 1]. The placement loop clamps it to the last
		/// player index, and both AddNewPlayerCar overloads use it as the new car's playerNumber
		/// before incrementing it.
		/// </summary>
		public int playerCounts { get; private set; }
		/// <summary>
		/// Next pit number to hand out. SetMaxCars starts it at the waypoint manager's initial pit
		/// when pits are active; each placed or added car takes the current value and increments
		/// it, and RemoveCar decrements it when it releases a car.
		/// </summary>
		public int pitNumber { get; private set; }
		/// <summary>
		/// Upper bound on the cars PlaceCarsAutomatically spawns; InitializeLocalProperties resets
		/// it to 100 and SetMaxCars then lowers it to fit the grid, the pits, the driver names and
		/// the requested AI count.
		/// </summary>
		public int maxCars { get; private set; }
		/// <summary>
		/// Loop index of the last car placed by PlaceCarsAutomatically; AddNewCar overwrites it
		/// with the slot it claims and then moves it one past that slot, and RemoveCar steps it
		/// back.
		/// </summary>
		public int lastGridPosition { get; private set; }
		/// <summary>
		/// One flag per grid slot, with slot k standing for gridPositions[k + 1]. A car sets its
		/// slot when it takes it, RemoveCar clears it through the car's myGridPosition, and
		/// AddNewCar searches front to back for the first false entry.
		/// </summary>
		public bool[] usedGridPosition { get; private set; }
		/// <summary>
		/// Resource paths used only when preloadCarsEnabled is on. The cop list takes every enabled
		/// group of preloadedCopsCarsPath, and in capture-the-flag mode it is replaced by the AI
		/// list itself.
		/// </summary>
		public List<string> copCarsList { get; private set; }
		public List<string> carsList { get; private set; }
		/// <summary>
		/// AI paths from groups enabled for AI; entries are removed as cars spawn when uniqueAICars
		/// or uniquePlayersCars is set, so the list shrinks during placement.
		/// </summary>
		public List<string> aiCarsList { get; private set; }
		/// <summary>
		/// Grid slot for each car in spawn order, appended by GetOtherPlayersPositions. Entries 0
		/// to otherPlayers.Length belong to the human players, and the AI car with driver index n
		/// reads entry otherPlayers.Length + 1 + n. Values are usedGridPosition indices, so the
		/// transform used is gridPositions[value + 1].
		/// </summary>
		private List<int> randomPos = new List<int>();
		/// <summary>
		/// Prefabs filled by LoadCarObjects; the player list also gathers every cop and AI prefab,
		/// so a player can pick any of them by name.
		/// </summary>
		private List<UnityEngine.Object> playersCarObjectList = new List<UnityEngine.Object>();
		private List<UnityEngine.Object> copsCarObjectList = new List<UnityEngine.Object>();
		private List<UnityEngine.Object> aiCarObjectList = new List<UnityEngine.Object>();
		/// <summary>
		/// Container whose children are the standing-start slots. GetComponentsInChildren returns
		/// the container itself as element 0, which is why slot k reads element k + 1.
		/// </summary>
		public Transform gridPositionsCars;
		/// <summary>
		/// Optional container for rolling starts; it is used only for rolling starts and only when
		/// it has at least one child.
		/// </summary>
		public Transform gridPositionsCarsRollingStart;
		private Transform[] _gridPositions;
		/// <summary>
		/// Computed on first read and reused afterwards, so the rolling or standing choice made by
		/// GetGridPositions is fixed by the raceStartType at that first read.
		/// </summary>
		public Transform[] gridPositions {
			get {
				if(_gridPositions == null) {
					_gridPositions = GetGridPositions();
				}
				return _gridPositions;
			}
			private set {
				_gridPositions = value;
			}
		}
		/// <summary>
		/// Rebuilds a race in place: it reapplies the preview camera view, destroys the existing
		/// cars through IRDSStatistics, resets the counters and reinitialises the manager. It then
		/// places the cars again and initialises statistics last, after the new cars have been
		/// spawned.
		/// </summary>
		public void RestartRaceAutoPositionCarsOnGrid() {
			IRDSCarCamera.SetInitialView(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.initialPreviewOnRace);
			IRDSStatistics.DestroyAllCars();
			InitializeLocalProperties();
			IRDSMonobehaviorSingleton<IRDSManager>.Instance.Initialize();
			PlaceCarsAutomatically();
			IRDSStatistics.Initialize();
		}
		/// <summary>
		/// Copies the race mode and last-man-standing timing; SetIRDSStatisticsSettings may later
		/// turn the mode into Sprint and copy it again, so the manager ends with the adjusted mode.
		/// </summary>
		private void SetIRDSManagerSettings() {
			IRDSMonobehaviorSingleton<IRDSManager>.Instance.raceModes = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.raceModes;
			IRDSMonobehaviorSingleton<IRDSManager>.Instance.lastManStandingIsByTime = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.lastManStandingIsByTime;
			IRDSMonobehaviorSingleton<IRDSManager>.Instance.lastManStandingCounterTime = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.lastManStandingCounterTime;
		}
		private void SetCameraSettings() {
			IRDSCarCamera.SetInitialView(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.initialPreviewOnRace);
		}
		/// <summary>
		/// The spawn loop and SetAICarColor read copModeActive from the waypoint manager, not
		/// activateCopMode, so this copy is what decides which spawned cars become cops.
		/// </summary>
		private void SetIRDSWPManagerSettings() {
			IRDSMonobehaviorSingleton<IRDSWPManager>.Instance.dnfCarsOnOtherLayer = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.dnfCarsOnOtherLayer;
			IRDSMonobehaviorSingleton<IRDSWPManager>.Instance.dnfLayer = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.dnfLayer;
			IRDSMonobehaviorSingleton<IRDSWPManager>.Instance.copModeActive = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.activateCopMode;
		}
		/// <summary>
		/// Hides the first race line renderer found under the root when the level disables the
		/// racing line. If none exists, GetComponentInChildren returns null, the gameObject access
		/// throws and the empty catch swallows it.
		/// </summary>
		private void SetActiveRacingLine() {
			if(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.disableRacingLine) {
				try {
					transform.root.GetComponentInChildren<IRDSraceLineRenderer>().gameObject.SetActive(false);
				} catch {

				}
			}
		}
		/// <summary>
		/// Acts only in CaptureTheFlag mode. It turns cop mode on, points the cop sources at the
		/// normal car sources, sets an unbounded patrol speed, counts every AI car as a cop and
		/// flags every player imACop. It then spawns the flag and makes it hittable. All values are
		/// written into the shared level settings, so later steps such as LoadCarObjects and the
		/// spawn loop read them.
		/// </summary>
		private void SetCaptureTheFlagMode(List<string> copCarsList, List<string> aiCarsList) {
			if(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.raceModes == IRDSManager.RaceModes.CaptureTheFlag) {
				IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.activateCopMode = true;
				IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.copCarsFolders = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.carsFolders;
				IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.copsForRace = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.CarsForRace;
				IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.preloadedCopsCarsPath = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.preloadedCarsPath;
				IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.copPatrolSpeed = float.MaxValue;
				IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.dontAddCops = false;
				// The cop path list becomes the same List object as the AI path list, so removals
				// from aiCarsList during spawning also shrink the cop choices.
				this.copCarsList = aiCarsList;
				IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.spawnCopsAtRandomPos = false;
				// With numberOfCops equal to numberOfAiCars, the spawn loop's cop branch takes
				// each AI iteration as long as the waypoint manager's cop mode is on.
				IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.numberOfCops = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.numberOfAiCars;
				IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.firstPlayerSettings.imACop = true;
				for(int i = 0; i < IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.otherPlayers.Length; i++) {
					IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.otherPlayers[i].imACop = true;
				}
				// The flag stands on waypoint flagInitialWaypoint with that waypoint's rotation,
				// raised by half the height ObjectSize measures on the flag prefab so its bounds
				// start at the waypoint.
				GameObject capCapture = Instantiate(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.flag, IRDSMonobehaviorSingleton<IRDSWPManager>.Instance.waypointsSerialized[IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.flagInitialWaypoint].position + new Vector3(0, ObjectSize(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.flag).y / 2, 0), IRDSMonobehaviorSingleton<IRDSWPManager>.Instance.waypointsSerialized[IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.flagInitialWaypoint].rotation);
				IRDSObstacle IRDSObj = capCapture.GetComponent<IRDSObstacle>();
				// The component is added when the prefab lacks one, so hitObject can be set on
				// every spawned flag.
				if(IRDSObj == null) {
					IRDSObj = capCapture.AddComponent<IRDSObstacle>();
				}
				IRDSObj.hitObject = true;
			}

		}
		/// <summary>
		/// Does nothing when no IRDSStatistics instance exists. On a closed track (AutoClose) in
		/// any mode but Sprint, the configured lap count is used, and LastManStanding replaces it
		/// with the count computed below. Sprint or an open track forces one lap and turns
		/// LastManStanding and TimeTrial into Sprint, writing the change to both the level settings
		/// and the manager.
		/// </summary>
		private void SetIRDSStatisticsSettings() {
			if(IRDSMonobehaviorSingleton<IRDSStatistics>.Instance != null) {
				IRDSMonobehaviorSingleton<IRDSStatistics>.Instance.startRaceManually = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.startRaceManually;
				if(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.raceModes != IRDSManager.RaceModes.Sprint && IRDSMonobehaviorSingleton<IRDSWPManager>.Instance.AutoClose) {
					IRDSStatistics.totalLaps = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.laps;
					if(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.raceModes == IRDSManager.RaceModes.LastManStanding) {
						bool onlyCopsActive = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.activateCopMode ? IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.dontAddCops : false;
						// One lap per opponent. Example: with 5 AI, cop mode on with dontAddCops,
						// 2 cops and 1 other player, 5 - 2 + 1 = 4 laps; without dontAddCops the
						// cops are not subtracted and the result is 5 + 1 = 6.
						IRDSStatistics.totalLaps = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.numberOfAiCars - (onlyCopsActive ? IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.numberOfCops : 0) + IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.otherPlayers.Length;
					}
				} else {
					if(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.raceModes == IRDSManager.RaceModes.LastManStanding || IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.raceModes == IRDSManager.RaceModes.TimeTrial) {
						IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.raceModes = IRDSManager.RaceModes.Sprint;
					}
					IRDSMonobehaviorSingleton<IRDSManager>.Instance.raceModes = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.raceModes;
					IRDSStatistics.totalLaps = 1;
				}

			}
		}
		/// <summary>
		/// Fails only when the names list is null or empty, AI cars are requested and they are not
		/// taken from carsDrivers. With assignCarsToAIDrivers the names come from each carsDrivers
		/// entry, so an empty list is accepted.
		/// </summary>
		private bool ValidateDriversNamesLength() {
			if(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.driversNames == null || IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.driversNames.Length == 0) {
				if(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.numberOfAiCars > 0 && !IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.assignCarsToAIDrivers) {
					Debug.LogWarning("You are trying to spawn " + IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.numberOfAiCars + "AI cars, but the drivers names list is empty, no car would be spawned if the drivers names list is empty");
					return false;
				}
			}
			return true;
		}
		/// <summary>
		/// Returns false and logs the first missing singleton among the level settings, the manager
		/// and the waypoint manager.
		/// </summary>
		private bool ValidateNeededInstances() {
			if(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance == null || IRDSMonobehaviorSingleton<IRDSManager>.Instance == null || IRDSMonobehaviorSingleton<IRDSWPManager>.Instance == null) {
				Debug.LogWarning("You are trying to use the AI system without " +
					(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance == null ? "IRDSLevelLoadVariables " :
					(IRDSMonobehaviorSingleton<IRDSManager>.Instance == null ? "IRDSManager " :
					(IRDSMonobehaviorSingleton<IRDSWPManager>.Instance == null ? "IRDSWPManager " : ""))) +
					"classes instances, this is not allowed! please add iRDSManager from iRDS menu!");
				return false;
			}
			return true;
		}

		/// <summary>
		/// Placement runs during Awake, so the cars exist before other components' Start methods
		/// run.
		/// </summary>
		protected override void Awake() {
			PlaceCarsAutomatically();
		}
		public Transform[] GetGridPositions() {
			// Element 0 is gridPositionsCars itself, so a container with 8 children yields 9
			// transforms and 8 usable slots.
			Transform[] gridPositions = gridPositionsCars.GetComponentsInChildren<Transform>();
			if(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.raceStartType == IRDSLevelLoadVariables.RaceStartType.Rolling && gridPositionsCarsRollingStart != null) {
				Transform[] gridPositionsRolling = gridPositionsCarsRollingStart.GetComponentsInChildren<Transform>();
				// Length greater than 1 means the rolling container has at least one child besides
				// itself; an empty rolling container falls back to the standing grid.
				if(gridPositionsRolling.Length > 1) {
					gridPositions = gridPositionsRolling;
				}
			}
			return gridPositions;
		}
		/// <summary>
		/// Lowers maxCars, which starts at 100, through successive caps: driver entries, free pits,
		/// grid slots and driver names. It then trims numberOfAiCars to fit and finally shrinks
		/// maxCars to the cars actually requested. Example: 9 grid transforms (8 slots), no pits,
		/// 10 names, 1 other player and 12 AI requested. The grid cap brings 100 down to 8, the
		/// names cap leaves 8, AI drops to 8 - 1 - 1 = 6, and 6 + 1 + 1 = 8 keeps maxCars at 8.
		/// </summary>
		private void SetMaxCars(Transform[] gridPositions) {
			if(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.assignCarsToAIDrivers) {
				if(maxCars > IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.carsDrivers.Count) {
					// With cars assigned to drivers there is room for one car per carsDrivers
					// entry, plus the first player, plus the other players.
					maxCars = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.carsDrivers.Count + 1 + IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.otherPlayers.Length;
				}
			}
			if(IRDSMonobehaviorSingleton<IRDSWPManager>.Instance.pitsActive) {
				pitNumber = IRDSMonobehaviorSingleton<IRDSWPManager>.Instance.initalPitNumber_;
				// Each car needs its own pit, so with pits numbered 3 to 8 at most 8 - 3 + 1 = 6
				// cars fit.
				if(maxCars > (IRDSMonobehaviorSingleton<IRDSWPManager>.Instance.finalPitNumber_ - pitNumber) + 1) {
					maxCars = (IRDSMonobehaviorSingleton<IRDSWPManager>.Instance.finalPitNumber_ - pitNumber) + 1;
				}
			}
			// Element 0 is the container, so 9 transforms allow at most 8 cars.
			if(maxCars > gridPositions.Length - 1) {
				maxCars = gridPositions.Length - 1;
			}
			// Names plus one leaves room for the first player; when this cap applies, the other
			// players are added on top of it.
			if(maxCars > IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.driversNames.Length + 1) {
				maxCars = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.driversNames.Length + 1 + IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.otherPlayers.Length;
			}
			// In demo mode the first player's car is handed to the AI as well, so only the other
			// players are subtracted; otherwise the first player also takes a place.
			if(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.numberOfAiCars > maxCars) {
				if(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.AIcarDemo) {
					IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.numberOfAiCars = maxCars - IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.otherPlayers.Length;
				} else {
					IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.numberOfAiCars = (maxCars - 1) - IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.otherPlayers.Length;
				}
			}
			// With 3 AI and no other players on the 8-slot grid, 3 + 1 + 0 = 4 is below 8, so only
			// 4 cars are placed.
			if(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.numberOfAiCars + 1 + IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.otherPlayers.Length < maxCars) {
				maxCars = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.numberOfAiCars + 1 + IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.otherPlayers.Length;
			}
			// A zero here comes from an empty grid container or from pit numbers that leave no
			// room.
			if(maxCars == 0) {
				Debug.LogWarning("Tha maximum cars is equal to 0, this means that either there is no Grid positions setup or if the pits stop is active, there is not enough pits stops defined for all the cars");
			}
		}
		private void InitializeUsedGridPositions(int count) {
			// Sized count - 1 because count includes the container transform; a new bool array
			// already holds false, so the loop only restates that.
			usedGridPosition = new bool[count - 1];
			for(int i = 0; i < usedGridPosition.Length; i++) {
				usedGridPosition[i] = false;
			}
		}

		/// <summary>
		/// Resets the counters for a fresh placement; maxCars goes back to 100 as the starting
		/// ceiling that SetMaxCars lowers.
		/// </summary>
		private void InitializeLocalProperties() {
			playerCounts = 0;
			lastGridPosition = 0;
			maxCars = 100;
		}
		/// <summary>
		/// Order matters here. The path lists must exist before SetCaptureTheFlagMode replaces
		/// copCarsList. SetIRDSStatisticsSettings may rewrite raceModes after
		/// SetIRDSManagerSettings copied it. SetMaxCars runs last so it sees the grid and the AI
		/// count as the earlier steps left them.
		/// </summary>
		public void InitializeAllFromLevelloadObjectSettings() {
			InitializeLocalProperties();

			// FindObjectsOfType returns only active objects, so controllers already in the scene
			// and active join the opponents before any car is spawned.
			IRDSCarControllerAI[] CarsOnTheScene = FindObjectsOfType(typeof(IRDSCarControllerAI)) as IRDSCarControllerAI[];
			for(int i = 0; i < CarsOnTheScene.Length; i++) {
				IRDSMonobehaviorSingleton<IRDSManager>.Instance.OpponentsVar.Add(CarsOnTheScene[i]);
			}
			// Reading gridPositions here fills the cache, so the rolling or standing grid is fixed
			// from this point on.
			InitializeUsedGridPositions(gridPositions.Length);
			SetIRDSWPManagerSettings();
			SetCameraSettings();
			SetIRDSManagerSettings();
			SetActiveRacingLine();
			SetIRDSStatisticsSettings();
			// The path lists are built even without preloading; the spawn loop and GetPlayerCar
			// read them only when preloadCarsEnabled is on.
			copCarsList = CreateCarsList(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.preloadedCopsCarsPath, false, false, true);
			carsList = CreateCarsList(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.preloadedCarsPath, true, false, false);
			aiCarsList = CreateCarsList(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.preloadedCarsPath, false, true, false);
			SetCaptureTheFlagMode(copCarsList, aiCarsList);
			SetMaxCars(gridPositions);
		}

		/// <summary>
		/// Builds the three prefab lists used when cars are not preloaded. The out parameters
		/// replace whatever the caller passed.
		/// </summary>
		private void LoadCarObjects(out List<UnityEngine.Object> playersCarObjectList, out List<UnityEngine.Object> copsCarObjectList, out List<UnityEngine.Object> aiCarObjectList) {
			copsCarObjectList = new List<UnityEngine.Object>();
			playersCarObjectList = new List<UnityEngine.Object>();
			aiCarObjectList = new List<UnityEngine.Object>();
			if(!IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.preloadCarsEnabled) {
				// Without preloading, every GameObject under Resources/Cars seeds all three lists.
				// The folders and explicit prefab arrays below replace the cop and AI lists but
				// only add to the player list.
				UnityEngine.Object[] cars = Resources.LoadAll("Cars", typeof(GameObject));
				copsCarObjectList = new List<UnityEngine.Object>(cars);
				playersCarObjectList = new List<UnityEngine.Object>(cars);
				aiCarObjectList = new List<UnityEngine.Object>(cars);
			}
			// Cop folders or explicit cop prefabs replace the cop list, and they are also appended
			// to the player list so players can select them.
			if(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.copCarsFolders.Length > 0 || IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.copsForRace.Length > 0) {
				copsCarObjectList.Clear();
				if(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.copCarsFolders.Length > 0) {
					for(int i = 0; i < IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.copCarsFolders.Length; i++) {
						UnityEngine.Object[] cars = Resources.LoadAll(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.copCarsFolders[i], typeof(GameObject));
						copsCarObjectList.AddRange(cars);
						playersCarObjectList.AddRange(cars);
					}
				}
				if(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.copsForRace.Length > 0) {
					for(int i = 0; i < IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.copsForRace.Length; i++) {
						copsCarObjectList.Add(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.copsForRace[i]);
						playersCarObjectList.Add(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.copsForRace[i]);
					}
				}
			}
			// AI folders or explicit prefabs replace the AI list and are appended to the player
			// list as well, which can therefore hold the same prefab more than once.
			if(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.carsFolders.Length > 0 || IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.CarsForRace.Length > 0) {
				aiCarObjectList.Clear();

				if(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.carsFolders.Length > 0) {
					foreach(string carsFolder in IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.carsFolders) {
						UnityEngine.Object[] cars = Resources.LoadAll(carsFolder, typeof(GameObject));
						for(int i = 0; i < cars.Length; i++) {
							aiCarObjectList.Add(cars[i]);
							playersCarObjectList.Add(cars[i]);
						}
					}
				}
				if(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.CarsForRace.Length > 0) {
					for(int i = 0; i < IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.CarsForRace.Length; i++) {
						aiCarObjectList.Add(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.CarsForRace[i]);
						playersCarObjectList.Add(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.CarsForRace[i]);
					}
				}
			}
		}
		/// <summary>
		/// Runs the full setup, then returns without spawning when a required singleton is missing,
		/// AI driver names are missing, or instantiateCarsManually is set. Otherwise it spawns up
		/// to maxCars cars in randomPos order, unloads unused assets and has IRDSStatistics rebuild
		/// its driver list.
		/// </summary>
		private void PlaceCarsAutomatically() {
			InitializeAllFromLevelloadObjectSettings();
			if(ValidateNeededInstances() == false || ValidateDriversNamesLength() == false || IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.instantiateCarsManually) {
				return;
			}
			// Fresh lists are assigned here, and LoadCarObjects then replaces them through its out
			// parameters.
			playersCarObjectList = new List<UnityEngine.Object>();
			copsCarObjectList = new List<UnityEngine.Object>();
			aiCarObjectList = new List<UnityEngine.Object>();
			LoadCarObjects(out playersCarObjectList, out copsCarObjectList, out aiCarObjectList);
			// Counts the first player plus the others, so it is at least 1 and the check below
			// always passes.
			int numberOfPlayers = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.otherPlayers.Length + 1;
			if(numberOfPlayers >= 1) {
				GetOtherPlayersPositions(ref randomPos, numberOfPlayers, maxCars, IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.randomGrid);
			}

			int copsInstatiated = 0;
			List<Transform> wpTransform = IRDSMonobehaviorSingleton<IRDSWPManager>.Instance.waypointsSerialized;
			int copsIndex = 0;
			int aiCarsInstantiated = 0;
			int copDriverIndex = 0;
			// When cops are not added, the counter starts at the cop count and grows by one for
			// each driver-assigned AI car.
			int nOfInstantiatedCars_DontAddCops = 0;
			if(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.dontAddCops) {
				nOfInstantiatedCars_DontAddCops += IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.numberOfCops;
			}
			// Car numbers are drawn once for the whole placement and handed out in order by
			// AssignCarNumber.
			List<int> carNumbers = GetRandomCarsNumbers();
			int carNumbersIndexer = 0;
			int specificAIIndex = 0;
			// Spawning needs at least one player prefab, or a non-empty player path list when
			// preloading; with neither, no car is placed and only the cleanup below runs.
			if(playersCarObjectList.Count > 0 || (IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.preloadCarsEnabled && carsList.Count > 0)) {
				for(int i = 0; i < maxCars; i++) {
					// Human cars take the first iterations. With 2 players: at i = 0 with
					// playerCounts 0 the first player spawns, and at i = 1 with playerCounts 1 the
					// second spawns. playerCounts then becomes 2 and is clamped to 1, so from i =
					// 2 on the else branch spawns AI.
					if(i == playerCounts) {
						// The slot is marked used so AddNewCar will not hand it out again.
						usedGridPosition[randomPos[playerCounts]] = true;
						GameObject tempObj = null;
						if(playerCounts == 0) {
							tempObj = GetPlayerCar(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.firstPlayerSettings.selectedCar);
						} else {
							tempObj = GetPlayerCar(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.otherPlayers[playerCounts - 1].selectedCar);
						}
						// The spawned car is activated and labelled before its components are read
						// and configured.
						tempObj.SetActive(true);
						AddDriverNameLabel(tempObj);
						IRDSCarControllerAI AIcar = tempObj.GetComponent<IRDSCarControllerAI>();
						AIcar.SetRollingStartSettings();
						AIcar.SetGeneralSettings();
						IRDSMonobehaviorSingleton<IRDSManager>.Instance.OpponentsVar.Add(AIcar);
						IRDSNavigateTWaypoints navigation = tempObj.GetComponent<IRDSNavigateTWaypoints>();
						navigation.enabled = true;
						navigation.lapCounterWidth = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.lapCounterWidth;
						IRDSCarControllInput carController = tempObj.GetComponent<IRDSCarControllInput>();
						IRDSPlayerControls playercontrols = tempObj.GetComponent<IRDSPlayerControls>();
						carController.carPilot = true;
						AIcar.IsPlayer = true;
						AIcar.pitNumber = pitNumber;
						AIcar.myGridPosition = randomPos[playerCounts];
						AIcar.playerNumber = playerCounts;
						AIcar.enabled = true;
						// In demo mode the player's car gets the full player setup and is then
						// switched to AI driving without player input.
						if(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.AIcarDemo) {
							carController.carPilot = false;
							AIcar.IsPlayer = false;
						}

						// Index 0 reads firstPlayerSettings and later players read
						// otherPlayers[playerCounts - 1]. The first player's AI options come
						// through AIcar.SetPlayerSettings, while other players' assists, gearbox
						// and damage options are copied one by one below.
						if(playerCounts == 0) {
							carController.SetPlayerSettings(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.firstPlayerSettings);
							AIcar.SetPlayerSettings(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.firstPlayerSettings);
							AssignCarNumber(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.playerRandomCarNumber, ref AIcar, ref carNumbersIndexer, carNumbers, IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.firstPlayerSettings.carNumber);
							if(playercontrols && !IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.firstPlayerSettings.controlAsigments.useCarInputControls) {
								PlayerControlsAsigment(ref playercontrols, IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.firstPlayerSettings.controlAsigments);
							}
							// Player cars also receive the randomised AI parameters from the
							// shared driverSettings, the same way AI cars do.
							loadAI(ref AIcar,
								IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.firstPlayerSettings.playerName,
								IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.driverSettings
								);
							SetPlayerCarShaderColors(tempObj, IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.firstPlayerSettings);
						} else {
							carController.SetPlayerSettings(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.otherPlayers[playerCounts - 1]);

							AIcar.driverName = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.otherPlayers[playerCounts - 1].playerName;
							AssignCarNumber(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.playerRandomCarNumber, ref AIcar, ref carNumbersIndexer, carNumbers, IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.otherPlayers[playerCounts - 1].carNumber);
							AIcar.pitsAutopilot = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.otherPlayers[playerCounts - 1].pitsAutoPilot;
							AIcar.autoBrake = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.otherPlayers[playerCounts - 1].autoBrake;
							AIcar.autoSteering = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.otherPlayers[playerCounts - 1].autoSteering;
							AIcar.autoThrottle = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.otherPlayers[playerCounts - 1].autoThrottle;
							if(!AIcar.isExternalCarPhysics) {
								tempObj.GetComponent<IRDSCarDamage>().disableDamage = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.disableDamage;
								carController.Drivetrain.automatic = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.otherPlayers[playerCounts - 1].automaticGearShifting;
								carController.Drivetrain.automaticClucth = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.otherPlayers[playerCounts - 1].automaticClutch;
							}
							if(playercontrols && !IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.otherPlayers[playerCounts - 1].controlAsigments.useCarInputControls) {
								PlayerControlsAsigment(ref playercontrols, IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.otherPlayers[playerCounts - 1].controlAsigments);
							}
							loadAI(ref AIcar,
								IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.otherPlayers[playerCounts - 1].playerName,
								IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.driverSettings
								);
							SetPlayerCarShaderColors(tempObj, IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.otherPlayers[playerCounts - 1]);
						}
						createDepthPointForCamera(tempObj.transform);
						playerCounts++;
						// Clamped to the last player index so later iterations never match i ==
						// playerCounts again and playerCounts stays a valid index for
						// otherPlayers.
						if(playerCounts >= numberOfPlayers) {
							playerCounts = numberOfPlayers - 1;
						}
					} else {
						// Random picks are made for both sources before the branch is known; with
						// preloading they index the path lists instead. Random.Range(0, 0) returns
						// 0, so an empty source yields index 0.
						int randomAiCarIndex = UnityEngine.Random.Range(0, aiCarObjectList.Count);
						int randomCopCarIndex = UnityEngine.Random.Range(0, copsCarObjectList.Count);
						if(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.preloadCarsEnabled) {
							randomCopCarIndex = UnityEngine.Random.Range(0, copCarsList.Count);
							randomAiCarIndex = UnityEngine.Random.Range(0, aiCarsList.Count);
						}
						// AI index n uses randomPos[otherPlayers.Length + 1 + n]. The slot is
						// marked here only when cops use the grid, so with cops on waypoints this
						// loop marks no AI slot at all.
						if(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.spawnCopsAtRandomPos == false) {
							usedGridPosition[randomPos[IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.otherPlayers.Length + 1 + specificAIIndex]] = true;
						}
						GameObject tempObj;
						IRDSCarControllerAI AIcar;
						IRDSCarControllInput carController;
						// The first numberOfCops AI iterations become cops while the waypoint
						// manager's cop mode is on; the rest are regular AI.
						if(IRDSMonobehaviorSingleton<IRDSWPManager>.Instance.copModeActive == true && copsInstatiated < IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.numberOfCops) {
							copsInstatiated++;
							if(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.spawnCopsAtRandomPos == false) {
								// With driver-assigned cars, a grid-placed cop takes carsDrivers
								// at the AI index, while a waypoint-placed cop takes
								// copDriverIndex, which counts cops only.
								if(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.assignCarsToAIDrivers) {
									if(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.preloadCarsEnabled) {
										tempObj = Instantiate(GetCar(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.carsDrivers[specificAIIndex].car, copCarsList), gridPositions[randomPos[IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.otherPlayers.Length + 1 + specificAIIndex] + 1].position, gridPositions[randomPos[IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.otherPlayers.Length + 1 + specificAIIndex] + 1].rotation) as GameObject;
									} else {
										tempObj = Instantiate(GetCar(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.carsDrivers[specificAIIndex].car, copsCarObjectList), gridPositions[randomPos[IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.otherPlayers.Length + 1 + specificAIIndex] + 1].position, gridPositions[randomPos[IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.otherPlayers.Length + 1 + specificAIIndex] + 1].rotation) as GameObject;
									}
									copDriverIndex++;
								} else {
									if(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.preloadCarsEnabled) {
										tempObj = Instantiate(Resources.Load(copCarsList[randomCopCarIndex].Replace(@"\", "/")), gridPositions[randomPos[IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.otherPlayers.Length + 1 + specificAIIndex] + 1].position, gridPositions[randomPos[IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.otherPlayers.Length + 1 + specificAIIndex] + 1].rotation) as GameObject;
									} else {
										tempObj = Instantiate(copsCarObjectList[randomCopCarIndex], gridPositions[randomPos[IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.otherPlayers.Length + 1 + specificAIIndex] + 1].position, gridPositions[randomPos[IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.otherPlayers.Length + 1 + specificAIIndex] + 1].rotation) as GameObject;
									}
								}
							} else {
								// Cops are spaced along the waypoint list instead of the grid.
								// With 100 waypoints and 2 cops the step is 100 / 4 = 25, and
								// because copsInstatiated was already incremented the cops land on
								// waypoints 25 and 50. Integer division gives a step of 0 when
								// there are fewer waypoints than twice the cops, which puts every
								// cop on waypoint 0.
								int wp = copsInstatiated * (wpTransform.Count / (IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.numberOfCops * 2));
								if(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.assignCarsToAIDrivers) {
									if(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.preloadCarsEnabled) {
										tempObj = Instantiate(GetCar(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.carsDrivers[copDriverIndex].car, copCarsList), wpTransform[wp].position, wpTransform[wp].rotation) as GameObject;
									} else {
										tempObj = Instantiate(GetCar(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.carsDrivers[copDriverIndex].car, copsCarObjectList), wpTransform[wp].position, wpTransform[wp].rotation) as GameObject;
									}
									copDriverIndex++;
								} else {
									if(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.preloadCarsEnabled) {
										tempObj = Instantiate(Resources.Load(copCarsList[randomCopCarIndex].Replace(@"\", "/")), wpTransform[wp].position, wpTransform[wp].rotation) as GameObject;
									} else {
										tempObj = Instantiate(copsCarObjectList[randomCopCarIndex], wpTransform[wp].position, wpTransform[wp].rotation) as GameObject;
									}
								}
								copsIndex--;
							}
							tempObj.SetActive(true);
							AIcar = tempObj.GetComponent<IRDSCarControllerAI>();
							carController = tempObj.GetComponent<IRDSCarControllInput>();
							AIcar.SetCopSettings(true);
						} else {
							// Regular AI: either the car named by its carsDrivers entry (first car
							// as fallback) or a random model from the AI source.
							aiCarsInstantiated++;
							if(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.assignCarsToAIDrivers) {
								if(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.preloadCarsEnabled) {
									tempObj = Instantiate(GetCar(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.carsDrivers[specificAIIndex].car, aiCarsList), gridPositions[randomPos[IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.otherPlayers.Length + 1 + specificAIIndex] + 1].position, gridPositions[randomPos[IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.otherPlayers.Length + 1 + specificAIIndex] + 1].rotation) as GameObject;
								} else {
									tempObj = Instantiate(GetCar(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.carsDrivers[specificAIIndex].car, aiCarObjectList), gridPositions[randomPos[IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.otherPlayers.Length + 1 + specificAIIndex] + 1].position, gridPositions[randomPos[IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.otherPlayers.Length + 1 + specificAIIndex] + 1].rotation) as GameObject;
								}
								nOfInstantiatedCars_DontAddCops++;
							} else {
								// When no AI source is left, for example after uniqueAICars has
								// removed every model, the loop ends early and fewer than maxCars
								// cars are on the grid.
								if(aiCarObjectList.Count <= 0 && (!IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.preloadCarsEnabled || aiCarsList.Count <= 0)) {
									break;
								}
								if(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.preloadCarsEnabled) {
									tempObj = Instantiate(Resources.Load(aiCarsList[randomAiCarIndex].Replace(@"\", "/")), gridPositions[randomPos[IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.otherPlayers.Length + 1 + specificAIIndex] + 1].position, gridPositions[randomPos[IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.otherPlayers.Length + 1 + specificAIIndex] + 1].rotation) as GameObject;
									// uniqueAICars removes each used model so later AI cars draw a
									// different one.
									if(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.uniqueAICars) {
										aiCarsList.Remove(aiCarsList[randomAiCarIndex]);
									}
								} else {
									tempObj = Instantiate(aiCarObjectList[randomAiCarIndex], gridPositions[randomPos[IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.otherPlayers.Length + 1 + specificAIIndex] + 1].position, gridPositions[randomPos[IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.otherPlayers.Length + 1 + specificAIIndex] + 1].rotation) as GameObject;
									if(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.uniqueAICars) {
										aiCarObjectList.Remove(aiCarObjectList[randomAiCarIndex]);
									}
								}
							}

							tempObj.SetActive(true);
							AIcar = tempObj.GetComponent<IRDSCarControllerAI>();
							carController = tempObj.GetComponent<IRDSCarControllInput>();
							AIcar.SetCopSettings(false);
						}
						// Everything from here to the end of the branch applies to cops and
						// regular AI alike.
						AIcar.SetRollingStartSettings();
						AddDriverNameLabel(tempObj);
						tempObj.SetActive(true);
						IRDSNavigateTWaypoints navigation = tempObj.GetComponent<IRDSNavigateTWaypoints>();
						navigation.enabled = true;
						navigation.lapCounterWidth = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.lapCounterWidth;
						carController.carPilot = false;
						AIcar.IsPlayer = false;
						if(!AIcar.isExternalCarPhysics) {
							// AI nitro is emptied unless nitro is enabled both globally and for
							// AI; cars with isExternalCarPhysics skip this and the drivetrain and
							// damage settings below.
							if(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.activateNitro == false || IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.activateNitroForAI == false) {
								carController.Drivetrain.nitroFuel = 0;
							}
						}
						AIcar.overrideNitroInput = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.overrideNitroInputAI;
						AIcar.respawnHeight = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.respawnHeight;
						AIcar.respawnOutOfLimitMaxDistance = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.respawnOutOfLimitMaxDistance;
						AIcar.enabled = true;
						AIcar.pitNumber = pitNumber;
						AIcar.myGridPosition = randomPos[IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.otherPlayers.Length + 1 + specificAIIndex];
						AIcar.threeWideStyle = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.threeWideStyle;
						AIcar.captureTheFlagHitStrength = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.captureTheFlagHitStrength;
						AIcar.pitsAutopilot = false;
						carController.controllerInputDigital = false;
						if(!AIcar.isExternalCarPhysics) {
							carController.Drivetrain.fuelConsumptionMultiplier = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.fuelComsumptionMultiplier;
							tempObj.GetComponent<IRDSCarDamage>().disableDamage = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.disableDamage;
						}
						AIcar.SetRespawnTimer(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.respawnTime);
						AIcar.SetUnstuckTime(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.unstuckTime);
						AIcar.alwaysRespawn = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.alwaysRespawnAI;
						AIcar.respawnSpeed = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.respawnSpeed;
						IRDSMonobehaviorSingleton<IRDSManager>.Instance.OpponentsVar.Add(AIcar);
						if(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.respawnAtWP) {
							AIcar.respawnAtWP = true;
						} else {
							AIcar.respawnAtWP = false;
						}
						if(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.respwanActive) {
							AIcar.respawn = true;
						} else {
							AIcar.respawn = false;
						}
						// Driver-assigned cars take their name, tuning (their own tiers when
						// useOwnSettings is set) and car number from their carsDrivers entry.
						// Otherwise the name comes from driversNames and the number is always
						// drawn at random.
						if(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.assignCarsToAIDrivers) {
							if(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.carsDrivers[specificAIIndex].useOwnSettings) {
								loadAI(ref AIcar,
									IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.carsDrivers[specificAIIndex].driverName,
									IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.carsDrivers[specificAIIndex].driverSettings
									);
							} else {
								loadAI(ref AIcar,
									IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.carsDrivers[specificAIIndex].driverName,
									IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.driverSettings
									);
							}
							AssignCarNumber(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.carsDrivers[specificAIIndex].randomCarNumber, ref AIcar, ref carNumbersIndexer, carNumbers, IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.carsDrivers[specificAIIndex].carNumber);
						} else {
							loadAI(ref AIcar,
								IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.driversNames[specificAIIndex],
								IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.driverSettings
								);
							AssignCarNumber(true, ref AIcar, ref carNumbersIndexer, carNumbers, "0");
						}
						createDepthPointForCamera(tempObj.transform);
						// The colour uses the current AI index and the running cop count, both
						// read before the index advances.
						SetAICarColor(tempObj, specificAIIndex, copsInstatiated);
						// Past the end of driversNames the index stays at the last entry, so extra
						// AI cars reuse the last name, colour and driver entry.
						specificAIIndex = IncreaseSpecificAIIndex(specificAIIndex);
					}
					copsIndex++;
					// Every placed car, player or AI, consumes one pit number in loop order.
					pitNumber++;
					lastGridPosition = i;
				}
			}
			// Assets loaded above that no spawned car still uses are released, and only then is
			// the statistics driver list rebuilt, with all cars in place.
			Resources.UnloadUnusedAssets();
			IRDSMonobehaviorSingleton<IRDSStatistics>.Instance.InitializeDriverList();
		}

		/// <summary>
		/// Clamps at the last name: with 3 names the index goes 0, 1, 2, 2, 2.
		/// </summary>
		private int IncreaseSpecificAIIndex(int specificAIIndex) {
			specificAIIndex++;
			if(specificAIIndex >= IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.driversNames.Length) {
				specificAIIndex = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.driversNames.Length - 1;
			}
			return specificAIIndex;
		}

		/// <summary>
		/// Tints the materials of an AI car whose shader name matches an entry of carShader. It
		/// writes each configured colour property, or _Color when none are listed. The colour comes
		/// from carsDrivers[index].carColor when cars are assigned to drivers, otherwise from
		/// carAiColors[index] when that index is in range; out of range, the materials stay as they
		/// are.
		/// </summary>
		private void SetAICarColor(GameObject car, int specificAIDriverIndex, int numberOfCopsInstantiated) {
			// Colours are applied when cop mode is off, when the running cop count has reached
			// numberOfCops, or when cops may use random colours.
			if(!IRDSMonobehaviorSingleton<IRDSWPManager>.Instance.copModeActive || (IRDSMonobehaviorSingleton<IRDSWPManager>.Instance.copModeActive &&
				(numberOfCopsInstantiated >= IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.numberOfCops ||
				(IRDSMonobehaviorSingleton<IRDSWPManager>.Instance.copModeActive && numberOfCopsInstantiated < IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.numberOfCops && IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.useRandomCopCarsColors)))) {
				MeshRenderer[] cehldRenderers = car.GetComponentsInChildren<MeshRenderer>();
				if(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.carShader.Length > 0) {
					foreach(var rend in cehldRenderers) {
						int count = 0;
						// count follows the material slot so SetColor reaches the same element of
						// sharedMaterials. These are shared material assets, so a change shows on
						// every renderer that uses the same material.
						foreach(var mat in rend.sharedMaterials) {
							foreach(Shader shader in IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.carShader) {
								if(shader != null && mat.shader.name.ToString() == shader.name.ToString()) {
									if(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.shaderColorPropertyName.Length > 0) {
										foreach(string shaderColorName in IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.shaderColorPropertyName) {
											if(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.assignCarsToAIDrivers) {
												rend.sharedMaterials[count].SetColor(shaderColorName, IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.carsDrivers[specificAIDriverIndex].carColor);
											} else {
												if(specificAIDriverIndex < IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.carAiColors.Length) {
													rend.sharedMaterials[count].SetColor(shaderColorName, IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.carAiColors[specificAIDriverIndex]);
												}
											}
										}
									} else {
										if(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.assignCarsToAIDrivers) {
											rend.sharedMaterials[count].SetColor("_Color", IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.carsDrivers[specificAIDriverIndex].carColor);
										} else {
											if(specificAIDriverIndex < IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.carAiColors.Length) {
												rend.sharedMaterials[count].SetColor("_Color", IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.carAiColors[specificAIDriverIndex]);
											}
										}
									}
								}
							}
							count++;
						}
					}
				}

			}
		}
		/// <summary>
		/// Uses the same shader-name matching as SetAICarColor, but always applies the player's
		/// first selectedCarColor and changes nothing when that array is empty.
		/// </summary>
		private void SetPlayerCarShaderColors(GameObject car, IRDSPlayerSettings settings) {

			MeshRenderer[] cehldRenderers = car.GetComponentsInChildren<MeshRenderer>();
			if(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.carShader.Length > 0) {
				foreach(var rend in cehldRenderers) {
					int count = 0;
					foreach(var mat in rend.sharedMaterials) {
						foreach(Shader shader in IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.carShader) {
							if(shader != null) {
								if(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.shaderColorPropertyName.Length > 0) {
									foreach(string shaderColorName in IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.shaderColorPropertyName) {
										if(settings.selectedCarColor.Length > 0) {
											if(mat.shader.name.ToString() == shader.name.ToString()) {
												rend.sharedMaterials[count].SetColor(shaderColorName, settings.selectedCarColor[0]);
											}
										}
									}
								} else {
									if(settings.selectedCarColor.Length > 0) {
										if(mat.shader.name.ToString() == shader.name.ToString()) {
											rend.sharedMaterials[count].SetColor("_Color", settings.selectedCarColor[0]);
										}
									}
								}
							}
						}
						count++;
					}
				}
			}
		}
		/// <summary>
		/// Instantiates the selected car for player playerCounts at
		/// gridPositions[randomPos[playerCounts] + 1]. With uniquePlayersCars the chosen model is
		/// first removed from the AI source (path list or prefab list), so later AI draws do not
		/// pick that entry.
		/// </summary>
		private GameObject GetPlayerCar(string selectedCar) {
			if(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.preloadCarsEnabled) {
				if(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.uniquePlayersCars) {
					aiCarsList.Remove(GetCarItem(selectedCar, carsList));
				}
				return Instantiate(GetCar(selectedCar, carsList), gridPositions[randomPos[playerCounts] + 1].position, gridPositions[randomPos[playerCounts] + 1].rotation) as GameObject;
			}
			if(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.uniquePlayersCars) {
				aiCarObjectList.Remove(GetCar(selectedCar, playersCarObjectList));
			}
			return Instantiate(GetCar(selectedCar, playersCarObjectList), gridPositions[randomPos[playerCounts] + 1].position, gridPositions[randomPos[playerCounts] + 1].rotation) as GameObject;
		}
		/// <summary>
		/// carNumbersIndexer is shared by players and AI across the whole placement, so each random
		/// assignment consumes the next drawn number and no number drawn at random is handed out
		/// twice.
		/// </summary>
		private void AssignCarNumber(bool random, ref IRDSCarControllerAI AI, ref int carNumbersIndexer, List<int> randomCarNumbers, string carNumber) {
			if(random) {
				AI.carNumber = randomCarNumbers[carNumbersIndexer].ToString();
				carNumbersIndexer++;
			} else {
				AI.carNumber = carNumber;
			}
		}
		/// <summary>
		/// Collects the numbers fixed by settings so the random draw avoids them: drivers without
		/// randomCarNumber, and all players when playerRandomCarNumber is off. It then draws up to
		/// maxCars numbers starting at carNumberMin. A number that does not parse counts as 0.
		/// </summary>
		private List<int> GetRandomCarsNumbers() {
			List<int> usedNumbers = new List<int>();
			int count = 0;
			if(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.assignCarsToAIDrivers) {
				for(int i = 0; i < IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.carsDrivers.Count; i++) {
					if(!IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.carsDrivers[i].randomCarNumber) {
						int carNumber = 0;
						int.TryParse(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.carsDrivers[i].carNumber, out carNumber);
						usedNumbers.Add(carNumber);
						count++;
					}
				}
			}
			if(!IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.playerRandomCarNumber) {
				for(int i = 0; i < IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.otherPlayers.Length; i++) {
					int carNumber = 0;
					int.TryParse(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.otherPlayers[i].carNumber, out carNumber);
					usedNumbers.Add(carNumber);
					count++;
				}
				int playerCarNumber = 0;
				int.TryParse(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.firstPlayerSettings.carNumber, out playerCarNumber);
				usedNumbers.Add(playerCarNumber);
			}
			int max = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.carNumberMax;
			// The upper bound is adjusted by the difference between the number span and the cars
			// still needing a number, but only when the span is the smaller of the two.
			if((IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.carNumberMax - IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.carNumberMin) < maxCars - count) {
				max = max + ((IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.carNumberMax - IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.carNumberMin) - (maxCars - count));
			}
			return GetRandomUniqueNumbers(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.carNumberMin, max, maxCars, usedNumbers);

		}
		/// <summary>
		/// Moves obj to the origin with no rotation and returns the size of the box enclosing all
		/// its renderers. The box starts as a zero box at the origin, so the origin is always
		/// inside it. The object's transform is left changed, which is why AddDriverNameLabel saves
		/// and restores it; the capture-the-flag path passes the flag prefab itself.
		/// </summary>
		private Vector3 ObjectSize(GameObject obj) {
			obj.transform.rotation = Quaternion.Euler(Vector3.zero);
			obj.transform.position = Vector3.zero;
			var Bounds = new Bounds(obj.transform.position, Vector3.zero);
			foreach(Renderer r in obj.GetComponentsInChildren<Renderer>()) {
				Bounds.Encapsulate(r.bounds);
			}
			return Bounds.size;
		}
		/// <summary>
		/// Ascending comparison of two ints, in the shape List&lt;int&gt;.Sort expects.
		/// </summary>
		private int compareOppPosition(int x, int y) {
			return x.CompareTo(y);
		}
		/// <summary>
		/// Parents the configured label to the car at the car's rendered height plus labelOffset,
		/// with no local rotation. The car's pose is saved first and restored afterwards, because
		/// ObjectSize moves the car to the origin.
		/// </summary>
		private void AddDriverNameLabel(GameObject tempObj) {
			Vector3 pos = tempObj.transform.position;
			Quaternion rot = tempObj.transform.rotation;

			if(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.addDriverNamesOnTopOfCars && IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.driverNameslabel != null) {
				var instance = Instantiate(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.driverNameslabel, Vector3.zero, tempObj.transform.rotation);
				float height = ObjectSize(tempObj).y;
				instance.transform.parent = tempObj.transform;
				instance.transform.localPosition = new Vector3(0, height, 0) + IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.labelOffset;
				instance.transform.localRotation = Quaternion.identity;
			}
			tempObj.transform.position = pos;
			tempObj.transform.rotation = rot;

		}
		/// <summary>
		/// Appends the slot order for every car to randomPos1: human slots at indices 0 to
		/// otherPlayers.Length, AI slots after them. The slot pool holds the humans plus the AI
		/// that fit within maxCars. flag (randomGrid) gives the players random slots; otherwise
		/// they take their configured gridPosNumber.
		/// </summary>
		private void GetOtherPlayersPositions(ref List<int> randomPos1, int numberOfPlayers, int maxCars, bool flag) {
			// The AI count is limited to the room left after the players: with maxCars 8 and 2
			// players, at most 6 AI get entries.
			int AIOppLenght = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.numberOfAiCars > maxCars - numberOfPlayers ? maxCars - numberOfPlayers : IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.numberOfAiCars;
			int numberOfHumanPlayers = numberOfPlayers;
			numberOfPlayers = numberOfPlayers + AIOppLenght;
			int _numberOfPlayers = numberOfPlayers;
			int[] RandomPos_ = new int[numberOfPlayers];
			// Cops placed on waypoints need no grid slot. When there are more AI than cops, the
			// pool shrinks by numberOfCops, and the random branch skips the cop entries and starts
			// reading carsDrivers at index numberOfCops.
			bool addCostumPosition = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.activateCopMode ? IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.spawnCopsAtRandomPos : false;
			if(addCostumPosition && IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.numberOfAiCars > 0) {
				if(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.numberOfAiCars > IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.numberOfCops) {
					_numberOfPlayers -= IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.numberOfCops;
				}
			}
			if(flag) {
				int playerCount = 0;
				bool[] gridUsed = new bool[_numberOfPlayers];
				int indexerCars = addCostumPosition ? IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.numberOfCops : 0;
				for(int i = 0; i < numberOfPlayers; i++) {
					// Indices up to otherPlayers.Length belong to humans and are filled after this
					// loop; with cops on waypoints the next numberOfCops entries are skipped as
					// well and stay 0.
					if(i > (addCostumPosition ? IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.otherPlayers.Length + IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.numberOfCops : IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.otherPlayers.Length)) {
						if(!IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.randomGridAI && IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.assignCarsToAIDrivers) {
							gridUsed[IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.carsDrivers[indexerCars].gridPosNumber] = true;
							RandomPos_[i] = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.carsDrivers[indexerCars].gridPosNumber;
							indexerCars++;
						} else {
							// A taken slot steps i back, so the same index keeps drawing until it
							// hits a free slot.
							int posNumber = UnityEngine.Random.Range(0, _numberOfPlayers);
							if(!gridUsed[posNumber]) {
								RandomPos_[i] = posNumber;
								gridUsed[posNumber] = true;
								indexerCars++;
							} else {
								i--;
							}
						}
					}
				}
				// The humans take slots still free. Example: no other players, 3 AI and a random
				// grid give a pool of 4. Indices 1 to 3 draw, say, 2, 0 and 3, and the player gets
				// slot 1, giving [1, 2, 0, 3].
				while(playerCount < numberOfHumanPlayers) {
					int posNumber = UnityEngine.Random.Range(0, _numberOfPlayers);
					if(!gridUsed[posNumber]) {
						RandomPos_[playerCount] = posNumber;
						gridUsed[posNumber] = true;
						playerCount++;
					}
				}
				foreach(int pos in RandomPos_) {
					randomPos1.Add(pos);
				}
			} else {
				// Fixed grid: the first player's gridPosNumber comes first, then each other
				// player's. AI entries follow from carsDrivers in order, or are drawn at random
				// from the pool when randomGridAI is set or carsDrivers runs out.
				int indexer = 0;
				int carIndexer = 0;
				bool[] gridUsed = new bool[_numberOfPlayers];
				// An out-of-range slot for the first player falls back to 0, and that value is
				// written back to the settings.
				if(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.firstPlayerSettings.gridPosNumber >= _numberOfPlayers) {
					IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.firstPlayerSettings.gridPosNumber = 0;
				}
				gridUsed[IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.firstPlayerSettings.gridPosNumber] = true;
				randomPos1.Add(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.firstPlayerSettings.gridPosNumber);
				while(indexer < numberOfPlayers - 1) {
					if(indexer < IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.otherPlayers.Length) {
						randomPos1.Add(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.otherPlayers[indexer].gridPosNumber);
						gridUsed[IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.otherPlayers[indexer].gridPosNumber] = true;
						indexer++;
					} else if(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.randomGridAI || carIndexer >= IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.carsDrivers.Count) {
						int posNumber = UnityEngine.Random.Range(0, _numberOfPlayers);
						if(!gridUsed[posNumber]) {
							if((IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.activateCopMode && !IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.dontAddCops) || (addCostumPosition ? indexer >= _numberOfPlayers - 1 : indexer >= numberOfHumanPlayers - 1)) {
								gridUsed[posNumber] = true;
							}
							randomPos1.Add(posNumber);
							indexer++;
						}
					} else {
						if(carIndexer < IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.carsDrivers.Count) {
							randomPos1.Add(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.carsDrivers[carIndexer].gridPosNumber);
						}
						carIndexer++;
						indexer++;
					}
				}
			}
		}
		/// <summary>
		/// Matches the prefab name exactly; an unknown name falls back to the first prefab so a car
		/// is still spawned, and an empty list gives null.
		/// </summary>
		private UnityEngine.Object GetCar(string carName, List<UnityEngine.Object> cars) {
			for(int i = 0; i < cars.Count; i++) {
				if(cars[i].name == carName) {
					return cars[i];
				}
			}
			if(cars != null && cars.Count > 0) {

				return cars[0];
			}
			return null;
		}
		/// <summary>
		/// Paths are matched by substring, so the first path that contains carName wins.
		/// Backslashes become forward slashes before Resources.Load. An unmatched name falls back
		/// to the first path, and an empty list gives null.
		/// </summary>
		private UnityEngine.Object GetCar(string carName, List<string> cars) {
			for(int i = 0; i < cars.Count; i++) {
				if(cars[i].Contains(carName)) {
					return Resources.Load(cars[i].Replace(@"\", "/"));
				}
			}
			if(cars != null && cars.Count > 0) {
				return Resources.Load(cars[0].Replace(@"\", "/"));
			}
			return null;
		}
		/// <summary>
		/// Uses the same substring match as the path overload of GetCar but returns the path string
		/// itself, which GetPlayerCar removes from aiCarsList.
		/// </summary>
		private string GetCarItem(string carName, List<string> cars) {
			for(int i = 0; i < cars.Count; i++) {
				if(cars[i].Contains(carName)) {
					return cars[i];
				}
			}
			if(cars != null && cars.Count > 0) {
				return cars[0];
			}
			return null;
		}
		/// <summary>
		/// Flattens the enabled path groups into one list. The player and AI lists honour each
		/// group's enabledForPlayers and enabledForAI flags, while the cop list takes every enabled
		/// group.
		/// </summary>
		private List<string> CreateCarsList(List<IRDSLevelLoadVariables.IRDSCarsPaths> list, bool isForPlayer, bool isForAI, bool isForCops) {
			List<string> CarsList = new List<string>();
			for(int i = 0; i < list.Count; i++) {
				if(list[i].enabled) {
					if((isForPlayer && list[i].enabledForPlayers) || isForCops || (isForAI && list[i].enabledForAI)) {
						for(int j = 0; j < list[i].preloadedCarsPath.Count; j++) {
							CarsList.Add(list[i].preloadedCarsPath[j]);
						}
					}
				}
			}
			return CarsList;
		}
		/// <summary>
		/// Adds a child named Depth, 2 units up and 25 units ahead of the car with no local
		/// rotation, that carries IRDSObjectDepthPointFinder; the placement loop and both
		/// AddNewAICar overloads give one to each car they set up.
		/// </summary>
		private void createDepthPointForCamera(Transform
             myTransform) {
			GameObject depth = new GameObject();
			depth.transform.parent = myTransform;
			depth.transform.localPosition = new Vector3(0, 2, 25);
			depth.transform.localEulerAngles = Vector3.zero;
			depth.transform.name = "Depth";
			depth.AddComponent<IRDSObjectDepthPointFinder>();
		}
		/// <summary>
		/// Wraps a single settings block as a one-tier array, so tier selection can only land on
		/// index 0.
		/// </summary>
		private void loadAI(ref IRDSCarControllerAI AIDriver, string name, DriversSettings driverSettings) {
			DriversSettings[] driversSettings = new DriversSettings[1];
			driversSettings[0] = driverSettings;
			loadAI(ref AIDriver, name, driversSettings);
		}
		/// <summary>
		/// Names the driver and fills its AI parameters from one randomly chosen tier of
		/// driverSettings.
		/// </summary>
		private void loadAI(ref IRDSCarControllerAI AIDriver, string name, DriversSettings[] driverSettings) {
			AIDriver.driverName = name;
			// Out-of-range tier bounds are corrected in the shared level settings, so the
			// correction also holds for every later car.
			if(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.levelOfAICarsMin > driverSettings.Length - 1) {
				IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.levelOfAICarsMin = 0;
			}
			if(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.levelOfAICarsMax > driverSettings.Length - 1) {
				IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.levelOfAICarsMax = driverSettings.Length - 1;
			}
			// Random.Range with int arguments excludes the upper bound unless both bounds are
			// equal. With min 0 and max 2 the chosen tier is 0 or 1; with a single tier both
			// bounds clamp to 0 and tier 0 is used. Each float parameter below is then drawn on
			// its own between that tier's min and max, inclusive.
			int carIndex = UnityEngine.Random.Range(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.levelOfAICarsMin, IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.levelOfAICarsMax);

			AIDriver.AggressivenessOnBrake = UnityEngine.Random.Range(driverSettings[carIndex].AggressivenessOnBrakeMin, driverSettings[carIndex].AggressivenessOnBrakeMax);
			AIDriver.speedSteeringFactor = UnityEngine.Random.Range(driverSettings[carIndex].speedSteeringFactorMin, driverSettings[carIndex].speedSteeringFactorMax);
			AIDriver.LOOKAHEAD_FACTOR = UnityEngine.Random.Range(driverSettings[carIndex].LOOKAHEAD_FACTORMin, driverSettings[carIndex].LOOKAHEAD_FACTORMax);
			AIDriver.CorneringSpeedFactor = UnityEngine.Random.Range(driverSettings[carIndex].CorneringSpeedFactorMin, driverSettings[carIndex].CorneringSpeedFactorMax);
			if(AIDriver.CorneringSpeedFactor == 0) {
				Debug.LogWarning("The cornering speed factor on the AI settings is 0, this makes the AI cars to not move, please use a higher value than zero");
			}
			AIDriver.maxDriftAngle = UnityEngine.Random.Range(driverSettings[carIndex].maxDriftAngleMin, driverSettings[carIndex].maxDriftAngleMax);
			AIDriver.steeringDriftFactor = UnityEngine.Random.Range(driverSettings[carIndex].steeringDriftFactorMin, driverSettings[carIndex].steeringDriftFactorMax);
			AIDriver.sideAvoidingFactor = UnityEngine.Random.Range(driverSettings[carIndex].sideAvoidingFactorMin, driverSettings[carIndex].sideAvoidingFactorMax);
			AIDriver.collisionSideFactor = UnityEngine.Random.Range(driverSettings[carIndex].collisionSideFactorMin, driverSettings[carIndex].collisionSideFactorMax);
			AIDriver.overtakeFactor = UnityEngine.Random.Range(driverSettings[carIndex].overtakeFactorMin, driverSettings[carIndex].overtakeFactorMax);
			AIDriver.humanError = UnityEngine.Random.Range(driverSettings[carIndex].humanErrorMin, driverSettings[carIndex].humanErrorMax);
			AIDriver.overtakeSpeedDiference = UnityEngine.Random.Range(driverSettings[carIndex].overtakeSpeedDiferenceMin, driverSettings[carIndex].overtakeSpeedDiferenceMax);
			AIDriver.overtakeOffsetIncrementMax = UnityEngine.Random.Range(driverSettings[carIndex].overtakeOffsetIncrementMaxMin, driverSettings[carIndex].overtakeOffsetIncrementMaxMax);
			AIDriver.overtakeOffsetIncrementMin = UnityEngine.Random.Range(driverSettings[carIndex].overtakeOffsetIncrementMinMin, driverSettings[carIndex].overtakeOffsetIncrementMinMax);
			AIDriver.shifFactor = UnityEngine.Random.Range(driverSettings[carIndex].shifFactorMin, driverSettings[carIndex].shifFactorMax);
			AIDriver.shiftUpFactor = UnityEngine.Random.Range(driverSettings[carIndex].shiftUpFactorMin, driverSettings[carIndex].shiftUpFactorMax);
			AIDriver.tyrechangePorcentage = UnityEngine.Random.Range(driverSettings[carIndex].tyrechangePorcentageMin, driverSettings[carIndex].tyrechangePorcentageMax);
			AIDriver.fuelloadPorcentage = UnityEngine.Random.Range(driverSettings[carIndex].fuelloadPorcentageMin, driverSettings[carIndex].fuelloadPorcentageMax);
			AIDriver.FullAccelMaring = UnityEngine.Random.Range(driverSettings[carIndex].FullAccelMaringMin, driverSettings[carIndex].FullAccelMaringMax);
			AIDriver.frontCollDist = UnityEngine.Random.Range(driverSettings[carIndex].frontCollDistMin, driverSettings[carIndex].frontCollDistMax);
			AIDriver.backCollDist = UnityEngine.Random.Range(driverSettings[carIndex].backCollDistMin, driverSettings[carIndex].backCollDistMax);
			AIDriver.sideMargin = UnityEngine.Random.Range(driverSettings[carIndex].sideMarginMin, driverSettings[carIndex].sideMarginMax);
			AIDriver.heightMargin = UnityEngine.Random.Range(driverSettings[carIndex].heightMarginMin, driverSettings[carIndex].heightMarginMax);
			AIDriver.LENGTH_MARGIN = UnityEngine.Random.Range(driverSettings[carIndex].LENGTH_MARGINMin, driverSettings[carIndex].LENGTH_MARGINMax);
			AIDriver.SIDE_MARGIN = UnityEngine.Random.Range(driverSettings[carIndex].SIDE_MARGINMin, driverSettings[carIndex].SIDE_MARGINMax);
			AIDriver.driftingThrotleFactor = UnityEngine.Random.Range(driverSettings[carIndex].driftingThrotleFactorMin, driverSettings[carIndex].driftingThrotleFactorMax);
			AIDriver.backToLineIncrement = UnityEngine.Random.Range(driverSettings[carIndex].backToLineIncrementMin, driverSettings[carIndex].backToLineIncrementMax);
			// The track mode and look-ahead constant are copied from the tier unchanged, not
			// randomised.
			AIDriver.subTrackChoosedMode = driverSettings[carIndex].subTrackChoosedMode;
			AIDriver.LookAheadConst = driverSettings[carIndex].LookAheadConst;
			AIDriver.offTrackThrottleMulpilier = UnityEngine.Random.Range(driverSettings[carIndex].offTrackThrottleMulpilierMin, driverSettings[carIndex].offTrackThrottleMulpilierMax);
			AIDriver.jumpThrottleMulpilier = UnityEngine.Random.Range(driverSettings[carIndex].jumpThrottleMulpilierMin, driverSettings[carIndex].jumpThrottleMulpilierMax);
			AIDriver.jumpThrottleTime = UnityEngine.Random.Range(driverSettings[carIndex].jumpThrottleTimeMin, driverSettings[carIndex].jumpThrottleTimeMax);
			AIDriver.targetDistanceFromPlayer = UnityEngine.Random.Range(driverSettings[carIndex].trgtDistFromPlayerMin, driverSettings[carIndex].trgtDistFromPlayerMax);
			AIDriver.targetDistanceFromPlayerThreshold = UnityEngine.Random.Range(driverSettings[carIndex].trgtDistPlayerThresholdMin, driverSettings[carIndex].trgtDistPlayerThresholdMax);
			AIDriver.maxAgressivenesOnBrakeDAC = UnityEngine.Random.Range(driverSettings[carIndex].maxAgressOnBrkDACMin, driverSettings[carIndex].maxAgressOnBrkDACMax);
			AIDriver.minAgressivenesOnBrakeDAC = UnityEngine.Random.Range(driverSettings[carIndex].minAgressOnBrkDACMin, driverSettings[carIndex].minAgressOnBrkDACMax);
			AIDriver.maxCorneringSpeedFactorDAC = UnityEngine.Random.Range(driverSettings[carIndex].maxCornerSpdFctrDACMin, driverSettings[carIndex].maxCornerSpdFctrDACMax);
			AIDriver.minCorneringSpeedFactorDAC = UnityEngine.Random.Range(driverSettings[carIndex].minCornerSpdFctrDACMin, driverSettings[carIndex].minCornerSpdFctrDACMax);
			// Whether DAC is enabled follows the level setting, not the tier.
			AIDriver.enableDAC = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.enableDAC;
		}
		/// <summary>
		/// Spawns car into the next grid slot through AddNewCar, which also registers it with the
		/// manager, opponents, statistics and camera. It then applies player settings: driving
		/// input, rolling start, respawn and drivetrain options, control bindings, AI tuning and
		/// colour. Returns null when AddNewCar does, such as past the end of the grid or when the
		/// prefab has no IRDSCarControllerAI.
		/// </summary>
		public IRDSCarControllerAI AddNewPlayerCar(UnityEngine.Object car, IRDSPlayerSettings controls, string driverName) {
			IRDSCarControllerAI AI = AddNewCar(car, false);
			if(AI == null) {
				return null;
			}
			IRDSCarControllInput carController = AI.GetComponent<IRDSCarControllInput>();
			IRDSPlayerControls playercontrols = AI.GetComponent<IRDSPlayerControls>();
			carController.carPilot = true;
			AI.IsPlayer = true;
			// A rolling start limits speed through speedOverride and gives the body an initial
			// forward velocity of rollingStartInitialSpeed.
			if(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.raceStartType == IRDSLevelLoadVariables.RaceStartType.Rolling) {
				AI.rollingStart = true;
				AI.speedOverride = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.rollingStartSpeedRestriction;
				AI.GetComponent<Rigidbody>().velocity = AI.transform.forward * IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.rollingStartInitialSpeed;
			} else {
				AI.rollingStart = false;
			}
			AI.playerNumber = playerCounts;
			AI.respawnHeight = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.respawnHeight;
			AI.respawnOutOfLimitMaxDistance = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.respawnOutOfLimitMaxDistance;
			playerCounts++;
			AI.enabled = true;
			if(!AI.isExternalCarPhysics) {
				carController.Drivetrain.fuelConsumptionMultiplier = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.fuelComsumptionMultiplier;
				AI.GetComponent<IRDSCarDamage>().disableDamage = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.disableDamage;
				carController.Drivetrain.automatic = controls.automaticGearShifting;
				carController.Drivetrain.automaticClucth = controls.automaticClutch;
			}
			AI.SetRespawnTimer(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.respawnTime);
			AI.SetUnstuckTime(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.unstuckTime);
			if(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.respawnAtWP) {
				AI.respawnAtWP = true;
			} else {
				AI.respawnAtWP = false;
			}
			if(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.respwanActive) {
				AI.respawn = true;
			} else {
				AI.respawn = false;
			}
			if(controls.controlDigital) {
				carController.controllerInputDigital = true;
			} else {
				carController.controllerInputDigital = false;
			}
			AI.driverName = controls.playerName;
			AI.pitsAutopilot = controls.pitsAutoPilot;
			AI.autoBrake = controls.autoBrake;
			AI.autoSteering = controls.autoSteering;
			AI.autoThrottle = controls.autoThrottle;
			AI.overrideNitroInput = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.overrideNitroInputPlayer;
			carController.startEngine = controls.startEngineOnStart;
			if(playercontrols && !controls.controlAsigments.useCarInputControls) {
				PlayerControlsAsigment(ref playercontrols, controls.controlAsigments);
			}
			loadAI(ref AI,
				driverName,
				IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.driverSettings
			);
			// Here SetColor goes straight to the material objects returned by sharedMaterials,
			// with the same shader-name rule and first selected colour as
			// SetPlayerCarShaderColors.
			MeshRenderer[] cehldRenderers = AI.GetComponentsInChildren<MeshRenderer>();
			foreach(var rend in cehldRenderers) {
				foreach(var mat in rend.sharedMaterials) {
					foreach(Shader shader in IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.carShader) {
						if(shader != null) {
							if(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.shaderColorPropertyName.Length > 0) {
								foreach(string shaderColorName in IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.shaderColorPropertyName) {
									if(controls.selectedCarColor.Length > 0 && mat.shader.name.ToString() == shader.name.ToString()) {
										mat.SetColor(shaderColorName, controls.selectedCarColor[0]);
									}
								}
							} else {
								if(controls.selectedCarColor.Length > 0 && mat.shader.name.ToString() == shader.name.ToString()) {
									mat.SetColor("_Color", controls.selectedCarColor[0]);
								}
							}
						}
					}
				}
			}
			IRDSNavigateTWaypoints navigation = AI.GetComponent<IRDSNavigateTWaypoints>();
			navigation.enabled = true;
			navigation.lapCounterWidth = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.lapCounterWidth;
			return AI;
		}
		/// <summary>
		/// Registers a car that already exists as a player. It is added to the manager, to each
		/// current opponent's list, to statistics and to the camera, and it takes the next pit and
		/// the race start time. The same player settings as the spawning overload follow. A null
		/// car returns null.
		/// </summary>
		public IRDSCarControllerAI AddNewPlayerCar(IRDSCarControllerAI player, IRDSPlayerSettings controls, string driverName) {
			if(player == null) {
				return null;
			}
			// The snapshot is taken before the car joins the manager list, so the car is never
			// added to its own opponent list.
			IRDSCarControllerAI[] allOpponents = IRDSMonobehaviorSingleton<IRDSManager>.Instance.OpponentsVar.ToArray();
			if(!IRDSMonobehaviorSingleton<IRDSManager>.Instance.OpponentsVar.Contains(player)) {
				IRDSMonobehaviorSingleton<IRDSManager>.Instance.OpponentsVar.Add(player);
			}
			foreach(IRDSCarControllerAI opp in allOpponents) {
				if(!opp.OpponentsVar.Contains(player)) {
					opp.OpponentsVar.Add(player);
					opp.UpdateOppQuantity();
				}
			}
			var camScript = transform.root.GetComponentInChildren<IRDSCarCamera>();
			IRDSCarControllInput carController = player.GetComponent<IRDSCarControllInput>();
			carController.carPilot = true;
			player.IsPlayer = true;
			if(IRDSMonobehaviorSingleton<IRDSStatistics>.Instance) {
				IRDSMonobehaviorSingleton<IRDSStatistics>.Instance.AddOpponent(player);
			}
			if(camScript) {
				camScript.AddOpponent(player.GetComponent<IRDSCarControllInput>());
			}
			player.respawnHeight = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.respawnHeight;
			player.respawnOutOfLimitMaxDistance = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.respawnOutOfLimitMaxDistance;
			player.pitNumber = pitNumber;
			if(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.raceStartType == IRDSLevelLoadVariables.RaceStartType.Rolling) {
				player.rollingStart = true;
				player.speedOverride = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.rollingStartSpeedRestriction;
				player.GetComponent<Rigidbody>().velocity = player.transform.forward * IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.rollingStartInitialSpeed;
			} else {
				player.rollingStart = false;
			}
			pitNumber++;
			player.SetStartTime(IRDSStatistics.raceStartTime);
			IRDSPlayerControls playercontrols = player.GetComponent<IRDSPlayerControls>();
			player.playerNumber = playerCounts;
			playerCounts++;
			player.enabled = true;
			if(!player.isExternalCarPhysics) {
				carController.Drivetrain.fuelConsumptionMultiplier = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.fuelComsumptionMultiplier;
				player.GetComponent<IRDSCarDamage>().disableDamage = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.disableDamage;
				carController.Drivetrain.automatic = controls.automaticGearShifting;
				carController.Drivetrain.automaticClucth = controls.automaticClutch;
			}
			player.SetRespawnTimer(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.respawnTime);
			player.SetUnstuckTime(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.unstuckTime);
			if(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.respawnAtWP) {
				player.respawnAtWP = true;
			} else {
				player.respawnAtWP = false;
			}
			if(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.respwanActive) {
				player.respawn = true;
			} else {
				player.respawn = false;
			}
			if(controls.controlDigital) {
				carController.controllerInputDigital = true;
			} else {
				carController.controllerInputDigital = false;
			}
			player.driverName = controls.playerName;
			player.pitsAutopilot = controls.pitsAutoPilot;
			player.autoBrake = controls.autoBrake;
			player.autoSteering = controls.autoSteering;
			player.autoThrottle = controls.autoThrottle;
			player.overrideNitroInput = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.overrideNitroInputPlayer;
			carController.startEngine = controls.startEngineOnStart;
			if(playercontrols && !controls.controlAsigments.useCarInputControls) {
				PlayerControlsAsigment(ref playercontrols, controls.controlAsigments);
			}
			loadAI(ref player,
				driverName,
				IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.driverSettings
			);
			MeshRenderer[] cehldRenderers = player.GetComponentsInChildren<MeshRenderer>();
			foreach(var rend in cehldRenderers) {
				foreach(var mat in rend.sharedMaterials) {
					foreach(Shader shader in IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.carShader) {
						if(shader != null) {
							if(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.shaderColorPropertyName.Length > 0) {
								foreach(string shaderColorName in IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.shaderColorPropertyName) {
									if(controls.selectedCarColor.Length > 0 && mat.shader.name.ToString() == shader.name.ToString()) {
										mat.SetColor(shaderColorName, controls.selectedCarColor[0]);
									}
								}
							} else {
								if(controls.selectedCarColor.Length > 0 && mat.shader.name.ToString() == shader.name.ToString()) {
									mat.SetColor("_Color", controls.selectedCarColor[0]);
								}
							}

						}
					}
				}
			}
			IRDSNavigateTWaypoints navigation = player.GetComponent<IRDSNavigateTWaypoints>();
			navigation.enabled = true;
			navigation.lapCounterWidth = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.lapCounterWidth;
			return player;
		}
		/// <summary>
		/// Copies every axis, button, key and timing binding from the assignment to the player
		/// controls; callers skip it when useCarInputControls keeps the car's own bindings.
		/// </summary>
		public static void PlayerControlsAsigment(ref IRDSPlayerControls playercontrols, IRDSControlAsigment controlAsigments) {
			playercontrols.steeringAxis = controlAsigments.steeringAxis;
			playercontrols.throttleAxis = controlAsigments.throttleAxis;
			playercontrols.brakeAxis = controlAsigments.brakeAxis;
			playercontrols.overrideBrakeAxis = controlAsigments.overrideBrakeAxis;
			playercontrols.combinedAxisPedals = controlAsigments.combinedAxisPedals;
			playercontrols.overrideThrottleAxis = controlAsigments.overrideThrottleAxis;
			playercontrols.steeringButtonLeft = controlAsigments.steeringButtonLeft;
			playercontrols.steeringButtonRight = controlAsigments.steeringButtonRight;
			playercontrols.throttleButton = controlAsigments.throttleButton;
			playercontrols.brakeButton = controlAsigments.brakeButton;
			playercontrols.shiftUpButton = controlAsigments.shiftUpButton;
			playercontrols.shiftDownButton = controlAsigments.shiftDownButton;
			playercontrols.handbrakeButton = controlAsigments.handbrakeButton;
			playercontrols.clutchAxis = controlAsigments.clutchAxis;
			playercontrols.startEngineButton = controlAsigments.startEngineButton;
			playercontrols.nitroButton = controlAsigments.nitroButton;
			playercontrols.activateSirenButton = controlAsigments.activateSirenButton;
			playercontrols.activateSirenKey = controlAsigments.activateSirenKey;
			playercontrols.nitroKey = controlAsigments.nitroKey;
			playercontrols.throttleKey = controlAsigments.throttleKey;
			playercontrols.altThrottleKey = controlAsigments.altThrottleKey;
			playercontrols.brakesKey = controlAsigments.brakesKey;
			playercontrols.leftKey = controlAsigments.leftKey;
			playercontrols.rightKey = controlAsigments.rightKey;
			playercontrols.handbrakeKey = controlAsigments.handbrakeKey;
			playercontrols.shiftUpKey = controlAsigments.shiftUpKey;
			playercontrols.shiftDownKey = controlAsigments.shiftDownKey;
			playercontrols.clutchKey = controlAsigments.clutchKey;
			playercontrols.startEngineKey = controlAsigments.startEngineKey;
			playercontrols.brakeRawInput = controlAsigments.brakeRawInput;
			playercontrols.steerRawInput = controlAsigments.steerRawInput;
			playercontrols.throttleRawInput = controlAsigments.throttleRawInput;
			playercontrols.clutchRawInput = controlAsigments.clutchRawInput;
			playercontrols.steerCorrectionFactor = controlAsigments.steerCorrectionFactor;
			playercontrols.steerReleaseTime = controlAsigments.steerReleaseTime;
			playercontrols.steerTime = controlAsigments.steerTime;
			playercontrols.veloSteerReleaseTime = controlAsigments.veloSteerReleaseTime;
			playercontrols.veloSteerTime = controlAsigments.veloSteerTime;
			playercontrols.throttleReleaseTime = controlAsigments.throttleReleaseTime;
			playercontrols.throttleTime = controlAsigments.throttleTime;
			playercontrols.throttleTimeTraction = controlAsigments.throttleTimeTraction;
			playercontrols.throttleReleaseTimeTraction = controlAsigments.throttleReleaseTimeTraction;
			playercontrols.clutchTime = controlAsigments.clutchTime;
			playercontrols.clutchReleaseTime = controlAsigments.clutchReleaseTime;
			playercontrols.handbrakeTime = controlAsigments.handbrakeTime;
			playercontrols.handbrakeReleaseTime = controlAsigments.handbrakeReleaseTime;
			playercontrols.controlType = controlAsigments.controlType;
			playercontrols.mobileControlSelected = controlAsigments.mobileControlSelected;
			playercontrols.gearShifterButtons = controlAsigments.gearShifterButtons;
			playercontrols.useGearShifter = controlAsigments.useGearShifter;
		}
		/// <summary>
		/// Spawns an AI car through AddNewCar, then applies the AI settings, starting in second
		/// gear when the built-in drivetrain is used. A non-empty specificDriverSetting replaces
		/// the shared driverSettings tiers for loadAI, and carColor goes to every material whose
		/// shader matches carShader.
		/// </summary>
		public IRDSCarControllerAI AddNewAICar(UnityEngine.Object car, Color carColor, string driverName, params DriversSettings[] specificDriverSetting) {
			IRDSCarControllerAI AI = AddNewCar(car, true);
			if(AI == null) {
				return null;
			}
			IRDSCarControllInput carController = AI.GetComponent<IRDSCarControllInput>();

			if(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.raceStartType == IRDSLevelLoadVariables.RaceStartType.Rolling) {
				AI.rollingStart = true;
				AI.speedOverride = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.rollingStartSpeedRestriction;
				AI.GetComponent<Rigidbody>().velocity = AI.transform.forward * IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.rollingStartInitialSpeed;
			} else {
				AI.rollingStart = false;
			}
			carController.carPilot = false;
			AI.IsPlayer = false;
			if(!AI.isExternalCarPhysics) {
				AI.GetComponent<IRDSCarDamage>().disableDamage = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.disableDamage;
			}
			AI.enabled = true;
			AI.threeWideStyle = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.threeWideStyle;
			AI.pitsAutopilot = false;
			AI.respawnHeight = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.respawnHeight;
			AI.respawnOutOfLimitMaxDistance = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.respawnOutOfLimitMaxDistance;
			carController.controllerInputDigital = false;
			if(!AI.isExternalCarPhysics) {
				carController.Drivetrain.fuelConsumptionMultiplier = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.fuelComsumptionMultiplier;
				carController.Drivetrain.SetGear(2);
				carController.Drivetrain.gearWanted = 2;
			}

			AI.SetRespawnTimer(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.respawnTime);
			AI.SetUnstuckTime(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.unstuckTime);
			AI.overrideNitroInput = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.overrideNitroInputAI;
			if(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.respawnAtWP) {
				AI.respawnAtWP = true;
			} else {
				AI.respawnAtWP = false;
			}
			if(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.respwanActive) {
				AI.respawn = true;
			} else {
				AI.respawn = false;
			}
			MeshRenderer[] cehldRenderers = AI.GetComponentsInChildren<MeshRenderer>();
			if(specificDriverSetting != null && specificDriverSetting.Length > 0) {
				loadAI(ref AI,
				driverName,
				specificDriverSetting
				);
			} else {
				loadAI(ref AI,
				driverName,
				IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.driverSettings
				);
			}
			createDepthPointForCamera(AI.transform);
			foreach(var rend in cehldRenderers) {
				foreach(var mat in rend.sharedMaterials) {
					foreach(Shader shader in IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.carShader) {
						if(shader != null && mat.shader.name.ToString() == shader.name.ToString()) {
							if(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.shaderColorPropertyName.Length > 0) {
								foreach(string shaderColorName in IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.shaderColorPropertyName) {
									mat.SetColor(shaderColorName, carColor);
								}
							} else {
								mat.SetColor("_Color", carColor);
							}
						}
					}
				}
			}
			IRDSNavigateTWaypoints navigation = AI.GetComponent<IRDSNavigateTWaypoints>();
			navigation.enabled = true;
			navigation.lapCounterWidth = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.lapCounterWidth;
			return AI;
		}
		/// <summary>
		/// Registers an AI car that already exists the way the existing-car overload of
		/// AddNewPlayerCar registers a player, taking the next pit and the race start time, then
		/// configures it like the spawning overload.
		/// </summary>
		public IRDSCarControllerAI AddNewAICar(IRDSCarControllerAI AI, Color carColor, string driverName, params DriversSettings[] specificDriverSetting) {
			if(AI == null) {
				return null;
			}
			// The opponent snapshot comes from the IRDSManager on this object's parent, while the
			// car itself is added to the singleton's list.
			IRDSCarControllerAI[] allOpponents = transform.parent.GetComponent<IRDSManager>().OpponentsVar.ToArray();
			if(!IRDSMonobehaviorSingleton<IRDSManager>.Instance.OpponentsVar.Contains(AI)) {
				IRDSMonobehaviorSingleton<IRDSManager>.Instance.OpponentsVar.Add(AI);
			}
			foreach(IRDSCarControllerAI opp in allOpponents) {
				if(!opp.OpponentsVar.Contains(AI)) {
					opp.OpponentsVar.Add(AI);
					opp.UpdateOppQuantity();
				}
			}
			var camScript = transform.root.GetComponentInChildren<IRDSCarCamera>();
			IRDSCarControllInput carController = AI.GetComponent<IRDSCarControllInput>();
			carController.carPilot = false;
			AI.IsPlayer = false;
			if(IRDSMonobehaviorSingleton<IRDSStatistics>.Instance) {
				IRDSMonobehaviorSingleton<IRDSStatistics>.Instance.AddOpponent(AI);
			}
			if(camScript) {
				camScript.AddOpponent(AI.GetComponent<IRDSCarControllInput>());
			}
			AI.respawnHeight = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.respawnHeight;
			AI.respawnOutOfLimitMaxDistance = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.respawnOutOfLimitMaxDistance;
			AI.pitNumber = pitNumber;

			pitNumber++;
			AI.SetStartTime(IRDSStatistics.raceStartTime);
			if(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.raceStartType == IRDSLevelLoadVariables.RaceStartType.Rolling) {
				AI.rollingStart = true;
				AI.speedOverride = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.rollingStartSpeedRestriction;
				AI.GetComponent<Rigidbody>().velocity = AI.transform.forward * IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.rollingStartInitialSpeed;
			} else {
				AI.rollingStart = false;
			}
			AI.overrideNitroInput = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.overrideNitroInputAI;
			if(!AI.isExternalCarPhysics) {
				carController.Drivetrain.SetGear(2);
				carController.Drivetrain.gearWanted = 2;
				AI.GetComponent<IRDSCarDamage>().disableDamage = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.disableDamage;
				carController.Drivetrain.fuelConsumptionMultiplier = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.fuelComsumptionMultiplier;
			}
			AI.enabled = true;
			AI.threeWideStyle = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.threeWideStyle;
			AI.pitsAutopilot = false;
			carController.controllerInputDigital = false;
			AI.SetRespawnTimer(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.respawnTime);
			AI.SetUnstuckTime(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.unstuckTime);
			if(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.respawnAtWP) {
				AI.respawnAtWP = true;
			} else {
				AI.respawnAtWP = false;
			}
			if(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.respwanActive) {
				AI.respawn = true;
			} else {
				AI.respawn = false;
			}
			MeshRenderer[] cehldRenderers = AI.GetComponentsInChildren<MeshRenderer>();
			if(specificDriverSetting != null && specificDriverSetting.Length > 0) {
				loadAI(ref AI,
				driverName,
				specificDriverSetting
				);
			} else {
				loadAI(ref AI,
				driverName,
				IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.driverSettings
				);
			}
			createDepthPointForCamera(AI.transform);
			foreach(var rend in cehldRenderers) {
				foreach(var mat in rend.sharedMaterials) {
					foreach(Shader shader in IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.carShader) {
						if(shader != null && mat.shader.name.ToString() == shader.name.ToString()) {
							if(IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.shaderColorPropertyName.Length > 0) {
								foreach(string shaderColorName in IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.shaderColorPropertyName) {
									mat.SetColor(shaderColorName, carColor);
								}
							} else {
								mat.SetColor("_Color", carColor);
							}

						}
					}
				}
			}
			IRDSNavigateTWaypoints navigation = AI.GetComponent<IRDSNavigateTWaypoints>();
			navigation.enabled = true;
			navigation.lapCounterWidth = IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.lapCounterWidth;
			return AI;
		}
		/// <summary>
		/// Obsolete with the error flag set, so any call fails to compile; this overload converts
		/// the quaternion to Euler angles and forwards.
		/// </summary>
		[Obsolete("Not needed anymore, you can simply add the obstacles directly", true)]
		public IRDSCarControllerAI AddNewObstacle(UnityEngine.Object car, bool hitMe, Vector3 position, Quaternion rotation) {
			return AddNewObstacle(car, hitMe, position, rotation.eulerAngles);
		}
		[Obsolete("Not needed anymore, you can simply add the obstacles directly", true)]
		public IRDSCarControllerAI AddNewObstacle(UnityEngine.Object car, bool hitMe, Vector3 position, Vector3 rotation) {
			IRDSCarControllerAI AI = AddObstacle(car, position, rotation);
			if(AI == null) {
				return null;
			}
			IRDSCarControllInput carController = AI.GetComponent<IRDSCarControllInput>();
			AI.GetComponent<IRDSNavigateTWaypoints>().enabled = true;
			carController.carPilot = false;
			AI.IsPlayer = false;
			AI.enabled = true;
			IRDSMonobehaviorSingleton<IRDSManager>.Instance.OpponentsVar.Add(AI);
			AI.GetComponent<IRDSNavigateTWaypoints>().enabled = true;

			return AI;
		}
		[Obsolete("Not needed anymore, you can simply add the obstacles directly", true)]
		private IRDSCarControllerAI AddObstacle(UnityEngine.Object car, Vector3 position, Vector3 rotation) {
			GameObject tempObj = Instantiate(car, position, Quaternion.Euler(rotation)) as GameObject;
			IRDSCarControllerAI[] allOpponents = transform.root.GetComponent<IRDSManager>().OpponentsVar.ToArray();
			tempObj.SetActive(true);
			IRDSCarControllerAI AI = tempObj.GetComponent<IRDSCarControllerAI>();
			if(!AI)
				AI = tempObj.AddComponent<IRDSCarControllerAI>();
			IRDSMonobehaviorSingleton<IRDSManager>.Instance.OpponentsVar.Add(AI);
			foreach(IRDSCarControllerAI opp in allOpponents) {
				opp.UpdateOppQuantity();
			}
			return AI;
		}
		/// <summary>
		/// Claims a grid slot, spawns car there and registers its controller with the manager, each
		/// existing opponent, statistics and the camera, giving it the slot, the next pit and the
		/// race start time. isAI sets carPilot and IsPlayer. Grid transforms are re-read from
		/// gridPositionsCars on each call rather than taken from the cached gridPositions.
		/// </summary>
		public IRDSCarControllerAI AddNewCar(UnityEngine.Object car, bool isAI) {
			Transform[] gridPositions = gridPositionsCars.GetComponentsInChildren<Transform>();
			IRDSCarControllerAI[] allOpponents = transform.root.GetComponent<IRDSManager>().OpponentsVar.ToArray();
			// Claims the lowest free slot and records it in lastGridPosition; when every slot is
			// taken, lastGridPosition keeps its earlier value.
			for(int i = 0; i < usedGridPosition.Length; i++) {
				if(usedGridPosition[i] == false) {
					lastGridPosition = i;
					usedGridPosition[i] = true;
					break;
				}
			}
			// The slot maps to gridPositions[lastGridPosition + 1]; past the end of the grid
			// nothing is spawned and null is returned.
			if(lastGridPosition + 1 < gridPositions.Length) {
				if(IRDSMonobehaviorSingleton<IRDSWPManager>.Instance.pitsActive) {
					// With pits active and the last pit already handed out, no car is spawned.
					if(pitNumber > IRDSMonobehaviorSingleton<IRDSWPManager>.Instance.finalPitNumber_) {
						return null;
					}
				}
				GameObject tempObj = Instantiate(car, gridPositions[lastGridPosition + 1].position, gridPositions[lastGridPosition + 1].rotation) as GameObject;
				tempObj.SetActive(true);
				IRDSCarControllerAI AI = tempObj.GetComponent<IRDSCarControllerAI>();
				if(AI) {
					// The car is added to the IRDSManager found under the root, while the snapshot
					// above came from the IRDSManager on the root object itself.
					var Manager = transform.root.GetComponentInChildren<IRDSManager>();
					if(Manager.OpponentsVar.Contains(AI) == false) {
						Manager.OpponentsVar.Add(AI);
					}
					foreach(IRDSCarControllerAI opp in allOpponents) {
						if(!opp.OpponentsVar.Contains(AI)) {
							opp.OpponentsVar.Add(AI);
							opp.UpdateOppQuantity();
						}
					}

					var camScript = transform.root.GetComponentInChildren<IRDSCarCamera>();
					AI.GetCarInputs().carPilot = !isAI;
					AI.IsPlayer = !isAI;
					if(IRDSMonobehaviorSingleton<IRDSStatistics>.Instance) {
						IRDSMonobehaviorSingleton<IRDSStatistics>.Instance.AddOpponent(AI);
					}
					if(camScript) {
						camScript.AddOpponent(AI.GetComponent<IRDSCarControllInput>());
					}
					AI.pitNumber = pitNumber;
					AI.myGridPosition = lastGridPosition;
					// lastGridPosition moves one past the slot just recorded on the car.
					lastGridPosition++;
					pitNumber++;
					AI.SetStartTime(IRDSStatistics.raceStartTime);
					return AI;
				} else {
					// An object without IRDSCarControllerAI is not treated as a race car, so the
					// instance is destroyed and null returned.
					Destroy(tempObj);
					return null;
				}

			}
			return null;
		}
		/// <summary>
		/// Unregisters car from the manager, every other opponent, the camera and statistics. When
		/// the check below passes, it also releases the car's slot and pit and destroys it; the
		/// return value says whether that happened.
		/// </summary>
		public bool RemoveCar(IRDSCarControllerAI car) {
			IRDSMonobehaviorSingleton<IRDSManager>.Instance.OpponentsVar.Remove(car);
			IRDSCarControllerAI[] allOpponents = IRDSMonobehaviorSingleton<IRDSManager>.Instance.OpponentsVar.ToArray();
			bool opponentremoved = false;
			foreach(IRDSCarControllerAI opp in allOpponents) {
				if(car.GetInstanceID() != opp.GetInstanceID()) {
					// opponentremoved is overwritten on each pass, so it reports the outcome for
					// the last other opponent visited; only when that is true are the slot, the
					// pit counter and lastGridPosition given back.
					opponentremoved = opp.OpponentsVar.Remove(car);
					opp.UpdateOppQuantity();
				}
			}
			var camScript = transform.root.GetComponentInChildren<IRDSCarCamera>();
			if(camScript) {
				camScript.RemoveOpponent(car.GetComponent<IRDSCarControllInput>());
			}
			if(IRDSMonobehaviorSingleton<IRDSStatistics>.Instance) {
				IRDSMonobehaviorSingleton<IRDSStatistics>.Instance.RemoveOpponent(car);
			}
			if(opponentremoved) {
				lastGridPosition--;
				pitNumber--;
				usedGridPosition[car.myGridPosition] = false;
				Destroy(car.gameObject);
				return true;
			}
			return false;
		}
		/// <summary>
		/// Works like RemoveCar(car), but destroys the object only when destroy is true and leaves
		/// it in the scene otherwise.
		/// </summary>
		public bool RemoveCar(IRDSCarControllerAI car, bool destroy) {
			IRDSMonobehaviorSingleton<IRDSManager>.Instance.OpponentsVar.Remove(car);
			IRDSCarControllerAI[] allOpponents = IRDSMonobehaviorSingleton<IRDSManager>.Instance.OpponentsVar.ToArray();
			bool opponentremoved = false;
			foreach(IRDSCarControllerAI opp in allOpponents) {
				if(car.GetInstanceID() != opp.GetInstanceID()) {
					opponentremoved = opp.OpponentsVar.Remove(car);
					opp.UpdateOppQuantity();
				}
			}
			var camScript = transform.root.GetComponentInChildren<IRDSCarCamera>();
			if(camScript) {
				camScript.RemoveOpponent(car.GetComponent<IRDSCarControllInput>());
			}
			if(IRDSMonobehaviorSingleton<IRDSStatistics>.Instance) {
				IRDSMonobehaviorSingleton<IRDSStatistics>.Instance.RemoveOpponent(car);
			}
			if(opponentremoved) {
				lastGridPosition--;
				pitNumber--;
				usedGridPosition[car.myGridPosition] = false;
				if(destroy) {
					Destroy(car.gameObject);
				}
				return true;
			}
			return false;
		}
		/// <summary>
		/// Registers a car already in the scene without placing it. It marks the car as network or
		/// local and adds it to the manager and each existing opponent's list, taking the snapshot
		/// first so the car is not added to itself. It also adds the car to statistics and the
		/// camera when those exist, logging each step. No grid slot or pit number is taken, and
		/// only a null car returns false.
		/// </summary>
		public bool RegisterNewCar(IRDSCarControllerAI car, bool isNetworkCar) {
			if(car == null) {
				Debug.LogWarning("Early exit, the IRDSCarControllerAI reference is null");
				return false;
			}

			car.isNetworkCar = isNetworkCar;
			IRDSCarControllerAI[] allOpponents = transform.root.GetComponent<IRDSManager>().OpponentsVar.ToArray();
			if(!IRDSMonobehaviorSingleton<IRDSManager>.Instance.OpponentsVar.Contains(car)) {
				IRDSMonobehaviorSingleton<IRDSManager>.Instance.OpponentsVar.Add(car);
				Debug.Log("Adding car to the main manager car list");
			}
			foreach(IRDSCarControllerAI opp in allOpponents) {
				if(!opp.OpponentsVar.Contains(car)) {
					opp.OpponentsVar.Add(car);
					opp.UpdateOppQuantity();
					Debug.Log("Adding car to the other cars that are already on the scene");
				}
			}

			var camScript = transform.root.GetComponentInChildren<IRDSCarCamera>();
			if(IRDSMonobehaviorSingleton<IRDSStatistics>.Instance) {
				IRDSMonobehaviorSingleton<IRDSStatistics>.Instance.AddOpponent(car);
				Debug.Log("Adding the car instance to the IRDSStatistics list");
			} else {
				Debug.LogWarning("IRDSStatistics instance not found, car not added to IRDSStatistics.Instance list");
			}
			if(camScript) {
				camScript.AddOpponent(car.GetComponent<IRDSCarControllInput>());
				Debug.Log("Adding the car instance to the IRDSCarCamera list");
			} else {
				Debug.LogWarning("IRDSCarCamera instance not found, car not added to camera list");
			}
			return true;
		}
		/// <summary>
		/// Draws count distinct integers from min to max. Each step picks a value below i, and if
		/// that value is taken it adds i itself, which no earlier step can have produced because
		/// all earlier values are below i. Example with min 1, max 5, count 3: i = 3 draws 2, i = 4
		/// draws 2 again so 4 is added, and i = 5 draws 1, giving {2, 4, 1}.
		/// </summary>
		private List<int> GetRandomUniqueNumbers(int min, int max, int count) {
			HashSet<int> hash = new HashSet<int>();
			for(int i = max - count + 1; i < max + 1; i++) {
				int randValue = UnityEngine.Random.Range(min, i);
				if(!hash.Contains(randValue))
					hash.Add(randValue);
				else
					hash.Add(i);
			}
			return new List<int>(hash);
		}

		/// <summary>
		/// Performs the same draw, seeded with the reserved numbers so none of them is picked, then
		/// strips them out. When a collision falls back to an i that is itself reserved, that step
		/// adds nothing, so the result can hold fewer than count numbers, in HashSet enumeration
		/// order.
		/// </summary>
		private List<int> GetRandomUniqueNumbers(int min, int max, int count, List<int> usedNumbers) {
			HashSet<int> hash = new HashSet<int>(usedNumbers);
			for(int i = max - count + 1; i < max + 1; i++) {
				int randValue = UnityEngine.Random.Range(min, i);
				if(!hash.Contains(randValue))
					hash.Add(randValue);
				else
					hash.Add(i);
			}
			foreach(int number in usedNumbers) {
				hash.Remove(number);
			}
			return new List<int>(hash);
		}
	}
}
