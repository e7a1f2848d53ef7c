/*
 * Tracks a kart's progress along a waypoint path on every physics step: which waypoint it steers
 * toward, which segment it is in, which waypoint counts toward the lap, and its distance from the
 * start for race standings. Awake and SwitchTrack load the waypoint lists and per-waypoint arrays
 * (edges, distances, radii, banking) from the main IRDSWPManager or from a subtrack entry in
 * IRDSManager.mainManager. All later index arithmetic runs against whichever set is loaded.
 * FixedUpdate drives fixedUpdate, which runs NavigateToWaypoints, the wrong-way check, and a
 * recovery that re-snaps or respawns a kart far from its segment. Update resets the per-frame
 * flags, runs that step itself while time is paused, and turns the segment indices into a
 * standings distance. Respawns go either to the local ColisionesCoche or, on the Photon master
 * client, through PartidaSync.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using IRDS.Game;
using UnityEngine;

namespace IRDS.AI
{
	/// <summary>
	/// Per-kart component that expects IRDSCarControllerAI and IRDSCarControllInput on the same
	/// GameObject; every index field below is a position in the currently loaded waypoint lists.
	/// </summary>
	public class IRDSNavigateTWaypoints : MonoBehaviour
	{
		/// <summary>
		/// Set to 1 by Awake, raised only through AumentarVuelta, and lowered by one in fixedUpdate
		/// when a lap counted in the same step is undone by a backward respawn.
		/// </summary>
		public int Lap { get; set; }

		/// <summary>
		/// Helper transform created in Awake and destroyed in OnDestroy; NavigateToWaypoints
		/// measures its position against the left and right edge waypoints.
		/// </summary>
		public Transform CurrentWaypointTransform
		{
			get
			{
				return this.currentWaypointTransform;
			}
		}

		/// <summary>
		/// Resets navigation for reuse: zeroes every waypoint index, track number and relative
		/// vector, empties the subtrack path, then runs Awake again so Lap returns to 1 and the
		/// main-track data is reloaded.
		/// </summary>
		public void Initialize()
		{
			this.onPits = false;
			this.countedLapOnPits = false;
			// Chained assignment: every index and both track numbers become 0, and waypointTimer
			// gets that same 0 cast to float.
			this.waypointTimer = (float)(this.previousWaypointSteer = (this.previousWaypoint = (this.currentWaypointPit = (this.currentWaypointB = (this.currentWaypointLaps = (this.currentWaypointS = (this.currentWaypointLeftOnCar = (this.currentWaypointRightOnCar = (this.currentWaypointLeft = (this.currentWaypointRight = (this.currentWaypoint = (this.currentTrack = (this.nextTrack = 0)))))))))))));
			this.relativeLWPosition = (this.relativeRWPosition = (this.RelativeWaypointPositionLaps = (this.RelativeWaypointPositionSideways = (this.RelativeWaypointPositionLeftOnCar = (this.RelativeWaypointPositionRightOnCar = (this.RelativeWaypointPositionLeft = (this.RelativeWaypointPositionRight = (this.RelativeWaypointPosition = Vector3.zero))))))));
			this.nextTrackPath.Clear();
			// Repeating Awake is harmless for the helper transform because
			// CreateCurrentWaypointTransform only builds it while it is null.
			this.Awake();
		}

		public bool GetLastWrongWay()
		{
			return this.lastWrongWay;
		}

		/// <summary>
		/// Caches components and the IRDSManager singleton, then copies references to the main
		/// track's serialized lists and arrays; it is also re-run by Initialize and by
		/// NavigateToWaypoints whenever carControllerAI is missing.
		/// </summary>
		private void Awake()
		{
			this.Lap = 1;
			// miColisionesCoche is assigned in Start, so on the first Awake it is still null and
			// the HUD update is skipped; on later calls it refreshes the player's lap display.
			if (this.miColisionesCoche && this.miColisionesCoche.configKart.soyJugador)
			{
				this.miColisionesCoche.indicadores.ActualizarVuelta(this.Lap);
			}
			this.myTransform = base.transform;
			this.carControllerAI = base.GetComponent<IRDSCarControllerAI>();
			this.carInputs = base.GetComponent<IRDSCarControllInput>();
			this.manager = IRDSMonobehaviorSingleton<IRDSManager>.Instance;
			this.CreateCurrentWaypointTransform();
			// When the manager has no waypoint manager yet, one is looked up in the scene so the
			// data copy below can run.
			if (this.manager != null && this.manager.waypointsManager == null)
			{
				this.manager.waypointsManager = (UnityEngine.Object.FindObjectOfType(typeof(IRDSWPManager)) as IRDSWPManager);
			}
			// These are the manager's serialized instance members; SwitchTrack(0) loads the static
			// IRDSWPManager members instead.
			if (this.manager != null && this.manager.waypointsManager != null)
			{
				this.waypoints = this.manager.waypointsManager.waypointsSerialized;
				this.waypointsRight = this.manager.waypointsManager.waypointsRightSerialized;
				this.waypointsLeft = this.manager.waypointsManager.waypointsLeftSerialized;
				this.SegmentDistanceFromStart = this.manager.waypointsManager.SegmentDistanceFromStart1;
				this.managerCurrentWaypointLeft = this.manager.waypointsManager.currentWaypointLeft1;
				this.managerCurrentWaypointRight = this.manager.waypointsManager.currentWaypointRight1;
				this.radius = this.manager.waypointsManager.radius1;
				this.radiusHill = this.manager.waypointsManager.radiusHill1;
				this.bankedAngle = this.manager.waypointsManager.bankedAngle1;
			}
		}

		/// <summary>
		/// Snaps every index to the waypoint nearest the kart, then caches the collision and
		/// network components that lap counting and respawns use.
		/// </summary>
		private void Start()
		{
			this.GetNearestWaypoints(-1);
			this.miColisionesCoche = base.GetComponent<ColisionesCoche>();
			this.m_cochePhoton = base.GetComponent<CochePhoton>();
		}

		/// <summary>
		/// The helper transform is parented under the waypoint manager, not under this kart, so it
		/// has to be destroyed explicitly with the kart.
		/// </summary>
		private void OnDestroy()
		{
			if (this.currentWaypointTransform != null)
			{
				UnityEngine.Object.Destroy(this.currentWaypointTransform.gameObject);
			}
		}

		/// <summary>
		/// One navigation step, run by FixedUpdate and, while time is paused, by Update. It
		/// advances the waypoint indices, checks direction, then recovers a kart that has drifted
		/// far from its segment waypoint.
		/// </summary>
		private void fixedUpdate()
		{
			// Update resets numEntradasPorFrame to 0, so limitar is false only on the first call
			// after each frame; further physics steps in that frame skip CheckWrongWay.
			if (this.numEntradasPorFrame >= 1)
			{
				this.limitar = true;
			}
			else
			{
				this.limitar = false;
			}
			this.numEntradasPorFrame++;
			// After a backward respawn in this frame, navigation is skipped until the next Update
			// clears the flag.
			if (!this.loHeRespawneadoHaciaAtras)
			{
				this.NavigateToWaypoints();
			}
			if (!this.limitar)
			{
				this.CheckWrongWay();
			}
			// Recovery starts only when the kart is more than 40 units from its segment waypoint,
			// and not within 0.5 seconds after a main-track SwitchTrack, which moves the indices
			// abruptly.
			if (Mathf.Abs((this.waypoints[this.currentWaypointS].position - base.transform.position).magnitude) > 40f && this.heHechoSwitchtrackEnTiempo + 0.5f < Time.time)
			{
				int currentWaypoint = this.currentWaypointS;
				// The nearest waypoint is searched in the static IRDSWPManager.waypoints list,
				// which can differ from the loaded list while on a subtrack.
				int nearestWayppoint = IRDSUtility.IRDSUtility.getNearestWayppoint(IRDSWPManager.waypoints, this.myTransform);
				// Largest index jump accepted as a re-snap: 55 waypoints, 110 when the loaded list
				// has more than 550, plus 30 when GameManager reports level 6; a 600-waypoint list
				// on level 6 allows 140.
				int saltoMaximoWaypoints = 55;
				if (this.waypoints.Count > 550)
				{
					saltoMaximoWaypoints *= 2;
				}
				if (GameManager.instance.DimeElNumerDelNivel() == 6)
				{
					saltoMaximoWaypoints += 30;
				}
				// A jump beyond the limit leads to a respawn; a smaller one just snaps the indices
				// to the nearest waypoint.
				if (Mathf.Abs(nearestWayppoint - currentWaypoint) > saltoMaximoWaypoints)
				{
					ColisionesCoche colisionesCoche = base.transform.GetComponent<ColisionesCoche>();
					// Skipped while the kart is already respawning, so one stray leads to one
					// respawn.
					if (colisionesCoche && colisionesCoche.EstadoActualVehiculo != ColisionesCoche.EstadoVehiculo.respawn)
					{
						colisionesCoche.EstadoActualVehiculo = ColisionesCoche.EstadoVehiculo.normal;
						colisionesCoche.RespawnPlayer(0f, -1, false, false);
						this.loHeRespawneadoHaciaAtras = true;
						// heSumadoVuelta is true only in the step where NavigateToWaypoints just
						// completed a lap, so that lap is taken back and the player's HUD updated.
						if (this.heSumadoVuelta)
						{
							this.Lap = this.Lap - 1;
							if (this.miColisionesCoche && this.miColisionesCoche.configKart.soyJugador)
							{
								this.miColisionesCoche.indicadores.ActualizarVuelta(this.Lap);
							}
						}
						// Indices return to the segment held before straying; the lap waypoint
						// follows only if lap tracking has started (nonzero).
						this.GetNearestWaypoints(currentWaypoint);
						this.previousWaypoint = currentWaypoint;
						if (this.currentWaypointLaps > 0)
						{
							this.currentWaypointLaps = currentWaypoint;
						}
					}
				}
				else
				{
					this.GetNearestWaypoints(nearestWayppoint);
					this.previousWaypoint = this.currentWaypointS;
				}
			}
			// Cleared at the end of every step, so the lap undo above only applies in the step
			// that counted the lap.
			this.heSumadoVuelta = false;
		}

		/// <summary>
		/// Lap increments are gated by puedoHacerLap; each accepted increment closes the gate
		/// through NoDejarHAcerLapPorUnTiempo, so crossings close together count once.
		/// </summary>
		private void AumentarVuelta()
		{
			if (this.puedoHacerLap)
			{
				this.Lap = this.Lap + 1;
				base.StartCoroutine(this.NoDejarHAcerLapPorUnTiempo());
			}
		}

		/// <summary>
		/// Closes the lap gate, waits on the yield returned by WaitsForCorutines.dameEspera(10f),
		/// then reopens it.
		/// </summary>
		private IEnumerator NoDejarHAcerLapPorUnTiempo()
		{
			this.puedoHacerLap = false;
			yield return WaitsForCorutines.dameEspera(10f);
			this.puedoHacerLap = true;
			yield break;
		}

		/// <summary>
		/// Puts the steering, segment and edge indices on one waypoint: the nearest one in the
		/// static main list when forcedPoint is -1, otherwise forcedPoint itself. The speed window
		/// starts a fifth of the list ahead.
		/// </summary>
		private void GetNearestWaypoints(int forcedPoint = -1)
		{
			if (forcedPoint == -1)
			{
				this.currentWaypoint = IRDSUtility.IRDSUtility.getNearestWayppoint(IRDSWPManager.waypoints, this.myTransform);
			}
			else
			{
				this.currentWaypoint = forcedPoint;
			}
			// Speed window end is Count/5 ahead and wraps past the end: with 500 waypoints and
			// current 450, 450 + 100 = 550 is out of range, so it becomes 100 - (500 - 450) = 50.
			this.currentWaypointsForSpeed = this.currentWaypoint + IRDSWPManager.waypoints.Count / 5;
			if (this.currentWaypointsForSpeed >= IRDSWPManager.waypoints.Count)
			{
				this.currentWaypointsForSpeed = IRDSWPManager.waypoints.Count / 5 - (IRDSWPManager.waypoints.Count - this.currentWaypoint);
			}
			this.lastWaypointsForSpeed = this.currentWaypoint;
			this.currentWaypointB = this.currentWaypoint;
			// Edge indices come from the static IRDSWPManager maps, not from the loaded
			// managerCurrentWaypointLeft/Right arrays.
			this.currentWaypointLeft = IRDSWPManager.currentWaypointLeft[this.currentWaypoint];
			this.currentWaypointLeftOnCar = this.currentWaypointLeft;
			this.currentWaypointRight = IRDSWPManager.currentWaypointRight[this.currentWaypoint];
			this.currentWaypointRightOnCar = this.currentWaypointRight;
			this.currentWaypointS = this.currentWaypoint;
		}

		/// <summary>
		/// Loads a track's waypoint data and moves every index onto it. trackToNumber 0 is the main
		/// track; other numbers are 1-based entries of manager.mainManager. wpNumber -1 picks a
		/// default landing waypoint; currentWaypointSAlCogerElTurboDePuntos, when not -1, is the
		/// segment index held before the switch and can count a lap. Returns false, clearing
		/// nextTrackPath, only for a closed subtrack that is not being returned to.
		/// </summary>
		public bool SwitchTrack(int trackToNumber, bool returningFromSubtrack, int wpNumber, bool noResetearWaypointVuelta = true, int currentWaypointSAlCogerElTurboDePuntos = -1)
		{
			if (trackToNumber == 0)
			{
				this.nextTrackPath.Clear();
				this.waypoints = IRDSWPManager.waypoints;
				this.waypointsRight = IRDSWPManager.waypointsRight;
				this.waypointsLeft = IRDSWPManager.waypointsLeft;
				this.SegmentDistanceFromStart = IRDSWPManager.SegmentDistanceFromStart;
				this.managerCurrentWaypointLeft = IRDSWPManager.currentWaypointLeft;
				this.managerCurrentWaypointRight = IRDSWPManager.currentWaypointRight;
				this.radius = IRDSWPManager.radius;
				this.radiusHill = IRDSWPManager.radiusHill;
				this.bankedAngle = IRDSWPManager.bankedAngle;
				if (wpNumber == -1)
				{
					// The default landing point is the current subtrack's mainTrackEndWaypoint,
					// which reads mainManager[currentTrack - 1], so this default needs
					// currentTrack above 0.
					wpNumber = this.manager.mainManager[this.currentTrack - 1].mainTrackEndWaypoint;
				}
				// A segment index beyond the landing waypoint means the jump crossed the lap line:
				// holding 480 and landing on 12 counts a lap. Lap tracking must have started
				// (currentWaypointLaps nonzero).
				if (currentWaypointSAlCogerElTurboDePuntos != -1 && this.currentWaypointLaps != 0 && currentWaypointSAlCogerElTurboDePuntos > wpNumber)
				{
					this.AumentarVuelta();
					// Only the race leader writes the global current lap.
					if (this.miColisionesCoche.m_cochePhoton.posicion == 1)
					{
						GameManager.instance.numeroDeVueltaActual = this.Lap;
					}
					// A lap total of -1 means no limit; otherwise going past it ends this kart's
					// race, except while the game is in the waiting state.
					if (Config.numeroVueltas[Config.numeroActualDeCarrera - 1] != -1 && this.Lap > Config.numeroVueltas[Config.numeroActualDeCarrera - 1] && GameManager.instance.estadoActualDelJuego != GameManager.estadosDelJuego.EnCarreraDeEspera)
					{
						base.GetComponent<IRDSCarControllerAI>().EndRaceForced();
					}
					if (this.miColisionesCoche && this.miColisionesCoche.configKart.soyJugador)
					{
						this.miColisionesCoche.indicadores.ActualizarVuelta(this.Lap);
					}
					this.lastWaypointsForSpeed = (this.currentWaypointsForSpeed = wpNumber);
					this.currentWaypointLaps = wpNumber;
				}
				// Steering, segment, previous and on-car edge indices all land on the destination;
				// the lap waypoint follows only when lap tracking has started.
				this.currentWaypoint = (this.currentWaypointS = (this.previousWaypoint = (this.currentWaypointRightOnCar = (this.currentWaypointLeftOnCar = wpNumber))));
				if (this.currentWaypointLaps != 0)
				{
					this.currentWaypointLaps = this.currentWaypoint;
				}
				// Passes SetPosition the length of RelativeWaypointPosition as last computed;
				// GetCarPositionOnTrack replaces the value on the next Update.
				this.carControllerAI.SetPosition(this.RelativeWaypointPosition.magnitude);
				// lastWaypointsForSpeed is put 15 waypoints back, so NavigateToWaypoints
				// recomputes max speeds from there up to currentWaypointsForSpeed; at index 15 or
				// below it uses Count - 15 instead, e.g. 545 on 560 waypoints.
				if (this.currentWaypoint - 15 > 0)
				{
					this.lastWaypointsForSpeed = this.currentWaypoint - 15;
				}
				else
				{
					this.lastWaypointsForSpeed = this.waypoints.Count - 15;
				}
				this.currentTrack = trackToNumber;
				// The checkpoint becomes the first one at or after the landing waypoint; if none
				// qualifies, the previous value stays.
				for (int i = 0; i < this.manager.waypointsManager.checkPoints.Count; i++)
				{
					if (this.manager.waypointsManager.checkPoints[i].myCheckPointWaypoint >= wpNumber)
					{
						this.carControllerAI.currentCheckPoint = i;
						break;
					}
				}
				// Starts the 0.5-second window in which fixedUpdate skips stray recovery.
				this.heHechoSwitchtrackEnTiempo = Time.time;
				return true;
			}
			// Non-short-circuit OR: entering a subtrack needs it open, returning to one is always
			// allowed.
			if (this.manager.mainManager[trackToNumber - 1].isOpen | returningFromSubtrack)
			{
				this.waypoints = this.manager.mainManager[trackToNumber - 1].waypointsSerialized;
				this.waypointsRight = this.manager.mainManager[trackToNumber - 1].waypointsRightSerialized;
				this.waypointsLeft = this.manager.mainManager[trackToNumber - 1].waypointsLeftSerialized;
				this.SegmentDistanceFromStart = this.manager.mainManager[trackToNumber - 1].SegmentDistanceFromStart1;
				this.managerCurrentWaypointLeft = this.manager.mainManager[trackToNumber - 1].currentWaypointLeft1;
				this.managerCurrentWaypointRight = this.manager.mainManager[trackToNumber - 1].currentWaypointRight1;
				this.radius = this.manager.mainManager[trackToNumber - 1].radius1;
				this.radiusHill = this.manager.mainManager[trackToNumber - 1].radiusHill1;
				this.bankedAngle = this.manager.mainManager[trackToNumber - 1].bankedAngle1;
				// Returning to a parent subtrack: the default landing point is the current track's
				// mainTrackEndWaypoint, and the checkpoint is searched in the destination track's
				// own list.
				if (returningFromSubtrack)
				{
					if (wpNumber == -1)
					{
						wpNumber = this.manager.mainManager[this.currentTrack - 1].mainTrackEndWaypoint;
					}
					this.currentWaypoint = (this.currentWaypointS = (this.previousWaypoint = (this.lastWaypointsForSpeed = (this.previousWaypointSteer = (this.currentWaypointsForSpeed = (this.currentWaypointRightOnCar = (this.currentWaypointRight = (this.currentWaypointLeftOnCar = (this.currentWaypointLeft = (this.currentWaypointLaps = wpNumber))))))))));
					for (int i = 0; i < this.manager.mainManager[trackToNumber - 1].checkPoints.Count; i++)
					{
						if (this.manager.mainManager[trackToNumber - 1].checkPoints[i].myCheckPointWaypoint >= wpNumber)
						{
							this.carControllerAI.currentCheckPoint = i;
							break;
						}
					}
				}
				else
				{
					// Entering a subtrack removes its number from nextTrackPath and starts at
					// waypoint 0 with checkpoint 0 unless wpNumber names a waypoint.
					this.nextTrackPath.Remove(trackToNumber);
					if (wpNumber == -1)
					{
						wpNumber = 0;
					}
					this.currentWaypoint = (this.currentWaypointS = (this.previousWaypoint = (this.lastWaypointsForSpeed = (this.previousWaypointSteer = (this.currentWaypointsForSpeed = (this.currentWaypointRightOnCar = (this.currentWaypointRight = (this.currentWaypointLeftOnCar = (this.currentWaypointLeft = (this.currentWaypointLaps = wpNumber))))))))));
					this.carControllerAI.currentCheckPoint = 0;
				}
				// Max speed for the landing waypoint is computed right away, since the speed
				// window indices were all reset to it and only grow from there in
				// NavigateToWaypoints.
				this.carControllerAI.maxSpeed[this.currentWaypoint] = this.carControllerAI.GetMaxSpeed(this.currentWaypoint, this.radius[this.currentWaypoint], ref this.waypoints, ref this.bankedAngle);
				this.currentTrack = trackToNumber;
				return true;
			}
			// A closed subtrack drops the whole planned path.
			this.nextTrackPath.Clear();
			return false;
		}

		/// <summary>
		/// Forces a standings update, then raises the parameterless lap event and the one carrying
		/// the new Lap, each only if subscribed.
		/// </summary>
		private void TriggerLapEvent()
		{
			IRDSStatistics.ForceStandingsUpdate();
			if (this.OnLapCompleted != null)
			{
				this.OnLapCompleted();
			}
			if (this.OnLapCompletedValue != null)
			{
				this.OnLapCompletedValue(this.Lap);
			}
		}

		/// <summary>
		/// Core per-step tracker: refreshes the waypoint-relative vectors, recomputes max speeds
		/// entering the speed window, moves the segment index across waypoint planes, advances the
		/// lap waypoint and completes laps, and finally moves the steering index with look-ahead
		/// hysteresis.
		/// </summary>
		private void NavigateToWaypoints()
		{
			// Without the AI controller nothing can be computed, so Awake is re-run to fetch it
			// and this step is skipped.
			if (!this.carControllerAI)
			{
				this.Awake();
				return;
			}
			Transform center = this.carControllerAI.GetCenter();
			// InverseTransformPoint gives the kart in the waypoint's local frame: z > 0 means it
			// is past the waypoint along its forward axis, x is its sideways offset.
			this.RelativeWaypointPosition = this.waypoints[this.currentWaypoint].InverseTransformPoint(this.myTransform.position);
			this.relativeRWPosition = this.waypointsRight[this.currentWaypointRight].InverseTransformPoint(this.currentWaypointTransform.position);
			this.relativeLWPosition = this.waypointsLeft[this.currentWaypointLeft].InverseTransformPoint(this.currentWaypointTransform.position);
			this.RelativeWaypointPositionRightOnCar = this.waypointsRight[this.currentWaypointRightOnCar].InverseTransformPoint(center.position);
			this.RelativeWaypointPositionLeftOnCar = this.waypointsLeft[this.currentWaypointLeftOnCar].InverseTransformPoint(center.position);
			this.RelativeWaypointPositionSideways = this.waypoints[this.currentWaypointS].InverseTransformPoint(this.myTransform.position);
			// Guarded because currentWaypointLaps can equal Count in the step a lap completes.
			if (this.waypoints.Count > this.currentWaypointLaps)
			{
				this.RelativeWaypointPositionLaps = this.waypoints[this.currentWaypointLaps].InverseTransformPoint(center.position);
			}
			// Max speeds are recomputed only between the old and new window ends; when that range
			// wraps, e.g. from 495 to 3 on 500 waypoints, indices 495–499 and 0–2 are updated.
			if (this.lastWaypointsForSpeed != this.currentWaypointsForSpeed)
			{
				if (this.currentWaypointsForSpeed >= this.waypoints.Count)
				{
					this.currentWaypointsForSpeed = 0;
				}
				if (this.lastWaypointsForSpeed >= this.waypoints.Count)
				{
					this.lastWaypointsForSpeed = 0;
				}
				if (this.lastWaypointsForSpeed > this.currentWaypointsForSpeed)
				{
					for (int i = this.lastWaypointsForSpeed; i < this.waypoints.Count; i++)
					{
						this.carControllerAI.maxSpeed[i] = this.carControllerAI.GetMaxSpeed(i, this.radius[i], ref this.waypoints, ref this.bankedAngle);
					}
					for (int j = 0; j < this.currentWaypointsForSpeed; j++)
					{
						this.carControllerAI.maxSpeed[j] = this.carControllerAI.GetMaxSpeed(j, this.radius[j], ref this.waypoints, ref this.bankedAngle);
					}
				}
				else
				{
					for (int k = this.lastWaypointsForSpeed; k < this.currentWaypointsForSpeed; k++)
					{
						this.carControllerAI.maxSpeed[k] = this.carControllerAI.GetMaxSpeed(k, this.radius[k], ref this.waypoints, ref this.bankedAngle);
					}
				}
			}
			// Waypoints from the segment index to the window end, with wrap: 500 waypoints, S =
			// 480 and window end 30 give 30 + (500 - 480) = 50; without wrap it reduces to window
			// end minus S. The end moves one per step while this is below Count/5.
			int waypointsVelocidadPorDelante = (this.currentWaypointS > this.currentWaypointsForSpeed) ? (this.currentWaypointsForSpeed + (this.waypoints.Count - this.currentWaypointS)) : (this.waypoints.Count - this.currentWaypointS - (this.waypoints.Count - this.currentWaypointsForSpeed));
			this.lastWaypointsForSpeed = this.currentWaypointsForSpeed;
			if (waypointsVelocidadPorDelante < this.waypoints.Count / 5)
			{
				this.currentWaypointsForSpeed++;
			}
			this.RelativeWaypointPositionPrevious = this.waypoints[this.previousWaypoint].InverseTransformPoint(center.position);
			// Passing the segment waypoint's plane moves the segment forward, wrapping to 0, and
			// refreshes the on-car edge indices and vectors for it.
			if (this.RelativeWaypointPositionSideways.z > 0f)
			{
				this.previousWaypoint = this.currentWaypointS;
				this.currentWaypointS++;
				if (this.currentWaypointS >= this.waypoints.Count)
				{
					this.currentWaypointS = 0;
				}
				if (this.previousWaypoint >= this.waypoints.Count)
				{
					this.previousWaypoint = 0;
				}
				this.RelativeWaypointPositionSideways = this.waypoints[this.currentWaypointS].InverseTransformPoint(center.position);
				this.currentWaypointLeftOnCar = this.managerCurrentWaypointLeft[this.currentWaypointS];
				this.currentWaypointRightOnCar = this.managerCurrentWaypointRight[this.currentWaypointS];
				this.RelativeWaypointPositionRightOnCar = this.waypointsRight[this.currentWaypointRightOnCar].InverseTransformPoint(center.position);
				this.RelativeWaypointPositionLeftOnCar = this.waypointsLeft[this.currentWaypointLeftOnCar].InverseTransformPoint(center.position);
				this.RelativeWaypointPositionPrevious = this.waypoints[this.previousWaypoint].InverseTransformPoint(center.position);
			}
			else if (this.RelativeWaypointPositionPrevious.z < 0f && (this.currentTrack == 0 || this.currentWaypointS > 0))
			{
				// Behind the previous waypoint's plane, the segment steps back; on a subtrack it
				// cannot leave index 0, and on the main track AutoClose decides whether -1 wraps
				// to the last waypoint or clamps to 0.
				this.currentWaypointS--;
				this.previousWaypoint = this.currentWaypointS;
				if (this.currentWaypointS < 0 && this.manager.waypointsManager.AutoClose)
				{
					this.currentWaypointS = this.waypoints.Count - 1;
					// Wrapping backwards across the start clears lap tracking unless the lap
					// waypoint is in the last five: on 300 waypoints any lap index below 295
					// becomes 0.
					if (this.currentWaypointLaps < this.waypoints.Count - 5)
					{
						this.currentWaypointLaps = 0;
					}
				}
				else if (this.currentWaypointS < 0 && !this.manager.waypointsManager.AutoClose)
				{
					this.currentWaypointS = 0;
				}
				if (this.previousWaypoint < 0 && this.manager.waypointsManager.AutoClose)
				{
					this.previousWaypoint = this.waypoints.Count - 1;
				}
				else if (this.previousWaypoint < 0 && !this.manager.waypointsManager.AutoClose)
				{
					this.previousWaypoint = 0;
				}
				this.RelativeWaypointPositionSideways = this.waypoints[this.currentWaypointS].InverseTransformPoint(center.position);
				this.currentWaypointLeftOnCar = this.managerCurrentWaypointLeft[this.currentWaypointS];
				this.currentWaypointRightOnCar = this.managerCurrentWaypointRight[this.currentWaypointS];
				this.RelativeWaypointPositionRightOnCar = this.waypointsRight[this.currentWaypointRightOnCar].InverseTransformPoint(center.position);
				this.RelativeWaypointPositionLeftOnCar = this.waypointsLeft[this.currentWaypointLeftOnCar].InverseTransformPoint(center.position);
				this.RelativeWaypointPositionPrevious = this.waypoints[this.previousWaypoint].InverseTransformPoint(center.position);
			}
			// Set when the lap waypoint moved in this step; only then can a lap complete below.
			bool avanzaWaypointVuelta = false;
			// Lap progress is frozen while going the wrong way or while estoyEnTurboDePuntos is
			// set; SwitchTrack handles a lap crossed during that turbo.
			if (this.RelativeWaypointPositionLaps.z > 0f && !this.lastWrongWay && !this.m_cochePhoton.estoyEnTurboDePuntos)
			{
				// The kart must pass within lapCounterWidth of the lap waypoint's centre line, or
				// the width is 0 and any offset counts.
				if (Mathf.Abs(this.RelativeWaypointPositionLaps.x) < this.lapCounterWidth || this.lapCounterWidth == 0f)
				{
					// The first test holds for any lap index below Count + 2; the second allows a
					// step while the lap index trails the segment index by fewer than 30. Failing
					// both calls HacerRespawnEnNSegundosSiEsNecesario(0f).
					if (this.currentWaypointLaps - this.waypoints.Count < 2 || (this.currentWaypointLaps < this.currentWaypointS && Mathf.Abs(this.currentWaypointS - this.currentWaypointLaps) < 30))
					{
						this.currentWaypointLaps++;
						avanzaWaypointVuelta = true;
					}
					else
					{
						ColisionesCoche colisionesCoche = base.GetComponent<ColisionesCoche>();
						if (colisionesCoche)
						{
							colisionesCoche.HacerRespawnEnNSegundosSiEsNecesario(0f);
						}
					}
				}
				else if (this.currentWaypointLaps != 0 && this.currentWaypointLaps < this.currentWaypointS && this.currentWaypointS - this.currentWaypointLaps < 55 * ((this.waypoints.Count > 550) ? 2 : 1))
				{
					// Passed wide of the gate but close behind the segment index: the lap waypoint
					// catches up to it. The limit is 55 waypoints, 110 on lists over 550, and
					// index 0 is excluded, so each lap's first waypoint must be crossed through
					// the gate.
					this.currentWaypointLaps = this.currentWaypointS;
					avanzaWaypointVuelta = true;
				}
				else if (this.currentWaypointLaps != 0 && this.currentWaypointLaps < this.currentWaypointS && this.currentWaypointS - this.currentWaypointLaps >= 55 * ((this.waypoints.Count > 550) ? 2 : 1))
				{
					// Trailing by the limit or more: a kart with ColisionesCoche respawns at the
					// lap waypoint; otherwise only the Photon master client acts, storing that
					// waypoint in PartidaSync under the kart's view ID and telling the owner to
					// respawn.
					if (this.miColisionesCoche)
					{
						this.miColisionesCoche.RespawnPlayer(0f, this.currentWaypointLaps, false, false);
					}
					else if (PhotonNetwork.isMasterClient)
					{
						PartidaSync.DatosOnlineKart datosKart = PartidaSync.instance.datosCoches[this.m_cochePhoton.photonView.viewID];
						datosKart.waypointActual = this.currentWaypointLaps;
						PartidaSync.instance.datosCoches[this.m_cochePhoton.photonView.viewID] = datosKart;
						this.m_cochePhoton.EnviarMasterFuerzaRespawn(this.m_cochePhoton.photonView.owner);
					}
				}
			}
			else if (!this.lastWrongWay && !this.m_cochePhoton.estoyEnTurboDePuntos && this.currentWaypointLaps != 0 && this.currentWaypointLaps < this.currentWaypointS)
			{
				// Lap waypoint not passed yet: the same catch-up or respawn rule applies while it
				// trails the segment index.
				if (this.currentWaypointS - this.currentWaypointLaps < 55 * ((this.waypoints.Count > 550) ? 2 : 1))
				{
					this.currentWaypointLaps = this.currentWaypointS;
					avanzaWaypointVuelta = true;
				}
				else if (this.currentWaypointS - this.currentWaypointLaps >= 55 * ((this.waypoints.Count > 550) ? 2 : 1))
				{
					if (this.miColisionesCoche)
					{
						this.miColisionesCoche.RespawnPlayer(0f, this.currentWaypointLaps, false, false);
					}
					else if (PhotonNetwork.isMasterClient)
					{
						PartidaSync.DatosOnlineKart datosKart = PartidaSync.instance.datosCoches[this.m_cochePhoton.photonView.viewID];
						datosKart.waypointActual = this.currentWaypointLaps;
						PartidaSync.instance.datosCoches[this.m_cochePhoton.photonView.viewID] = datosKart;
						this.m_cochePhoton.EnviarMasterFuerzaRespawn(this.m_cochePhoton.photonView.owner);
					}
				}
			}
			// A lap index past the last waypoint completes a lap; lap time is closed and the timer
			// restarted even after the race ended, but laps and totals change only while it runs.
			if (avanzaWaypointVuelta && this.currentWaypointLaps > this.waypoints.Count - 1)
			{
				this.carControllerAI.UpdateEllapsedTime();
				this.carControllerAI.TimerStart();
				if (!this.carControllerAI.GetEndRace())
				{
					// AumentarVuelta ignores the call while its gate is closed, yet the
					// bookkeeping below still runs.
					this.AumentarVuelta();
					if (this.m_cochePhoton.posicion == 1)
					{
						GameManager.instance.numeroDeVueltaActual = this.Lap;
					}
					this.currentWaypointLaps = 0;
					// Lets fixedUpdate take this lap back if the same step ends in a backward
					// respawn.
					this.heSumadoVuelta = true;
					if (this.miColisionesCoche && this.miColisionesCoche.configKart.soyJugador)
					{
						this.miColisionesCoche.indicadores.ActualizarVuelta(this.Lap);
					}
					this.carControllerAI.SetTotalTime(this.carControllerAI.GetTotalTime() + this.carControllerAI.EllapsedTime);
					// A fastestLapTime of 0 means no lap recorded yet.
					if (this.carControllerAI.EllapsedTime < this.carControllerAI.fastestLapTime || this.carControllerAI.fastestLapTime == 0f)
					{
						this.carControllerAI.fastestLapTime = this.carControllerAI.EllapsedTime;
					}
					this.RelativeWaypointPositionPrevious = this.waypoints[this.previousWaypoint].InverseTransformPoint(center.position);
					this.RelativeWaypointPositionSideways = this.waypoints[this.currentWaypointS].InverseTransformPoint(center.position);
					this.RelativeWaypointPosition = this.waypoints[this.currentWaypoint].InverseTransformPoint(this.myTransform.position);
					// Update is called directly to reset the per-frame flags and recompute the
					// standings value with the new Lap before TriggerLapEvent runs.
					this.Update();
					this.TriggerLapEvent();
				}
			}
			// The steering index advances once the kart is less than lookAheadDistance behind its
			// waypoint and steps back only when more than twice that: with 10, it advances above z
			// = -10, returns below z = -20, and holds in between.
			if (this.RelativeWaypointPosition.z > -this.carControllerAI.lookAheadDistance)
			{
				this.previousWaypointSteer = this.currentWaypoint;
				this.currentWaypoint++;
				if (this.currentWaypoint >= this.waypoints.Count)
				{
					// Running off the end of a subtrack returns to its myMainTrackEnd track at the
					// default landing point; the main track wraps to 0.
					if (this.currentTrack > 0)
					{
						this.SwitchTrack(this.manager.mainManager[this.currentTrack - 1].myMainTrackEnd, true, -1, true, -1);
					}
					else
					{
						this.currentWaypoint = 0;
					}
				}
				if (this.previousWaypointSteer >= this.waypoints.Count)
				{
					this.previousWaypointSteer = 0;
				}
				// When the last entry of nextTrackPath is a subtrack starting at the new steering
				// waypoint and SwitchTrack enters it, nextTrack becomes that subtrack's
				// myMainTrackEnd.
				if (this.nextTrackPath.Count != 0 && this.nextTrackPath[this.nextTrackPath.Count - 1] > 0 && this.currentWaypoint == this.manager.mainManager[this.nextTrackPath[this.nextTrackPath.Count - 1] - 1].mainTrackInitialWaypoint && this.SwitchTrack(this.nextTrackPath[this.nextTrackPath.Count - 1], false, -1, true, -1))
				{
					this.nextTrack = this.manager.mainManager[this.currentTrack - 1].myMainTrackEnd;
				}
				this.currentWaypointLeft = this.managerCurrentWaypointLeft[this.currentWaypoint];
				this.currentWaypointRight = this.managerCurrentWaypointRight[this.currentWaypoint];
				this.relativeLWPosition = this.waypointsLeft[this.currentWaypointLeft].InverseTransformPoint(this.currentWaypointTransform.position);
				this.relativeRWPosition = this.waypointsRight[this.currentWaypointRight].InverseTransformPoint(this.currentWaypointTransform.position);
				this.RelativeWaypointPosition = this.waypoints[this.currentWaypoint].InverseTransformPoint(this.myTransform.position);
				this.RelativeWaypointPositionRight = this.waypointsRight[this.currentWaypointRight].InverseTransformPoint(this.myTransform.position);
				this.RelativeWaypointPositionLeft = this.waypointsLeft[this.currentWaypointLeft].InverseTransformPoint(this.myTransform.position);
				// clampOffsetL/R are the sideways distances from the centre waypoint to the
				// matching left and right edge waypoints.
				this.clampOffsetL = Mathf.Abs(this.waypointsLeft[this.currentWaypointLeft].InverseTransformPoint(this.waypoints[this.currentWaypoint].position).x);
				this.clampOffsetR = Mathf.Abs(this.waypointsRight[this.currentWaypointRight].InverseTransformPoint(this.waypoints[this.currentWaypoint].position).x);
			}
			// Step-back is blocked at index 0 on subtracks; on the main track AutoClose picks wrap
			// or clamp, as for the segment index.
			if (this.RelativeWaypointPosition.z < -this.carControllerAI.lookAheadDistance * 2f && (this.currentTrack == 0 || this.currentWaypoint > 0))
			{
				this.previousWaypointSteer = this.currentWaypoint;
				this.currentWaypoint--;
				if (this.currentWaypoint < 0 && this.manager.waypointsManager.AutoClose)
				{
					this.currentWaypoint = this.waypoints.Count - 1;
				}
				else if (this.currentWaypoint < 0 && !this.manager.waypointsManager.AutoClose)
				{
					this.currentWaypoint = 0;
				}
				if (this.previousWaypointSteer < 0 && this.manager.waypointsManager.AutoClose)
				{
					this.previousWaypointSteer = this.waypoints.Count - 1;
				}
				else if (this.previousWaypointSteer < 0 && !this.manager.waypointsManager.AutoClose)
				{
					this.previousWaypointSteer = 0;
				}
				this.currentWaypointLeft = this.managerCurrentWaypointLeft[this.currentWaypoint];
				this.currentWaypointRight = this.managerCurrentWaypointRight[this.currentWaypoint];
				this.relativeLWPosition = this.waypointsLeft[this.currentWaypointLeft].InverseTransformPoint(this.currentWaypointTransform.position);
				this.relativeRWPosition = this.waypointsRight[this.currentWaypointRight].InverseTransformPoint(this.currentWaypointTransform.position);
				this.RelativeWaypointPosition = this.waypoints[this.currentWaypoint].InverseTransformPoint(this.myTransform.position);
				this.RelativeWaypointPositionRight = this.waypointsRight[this.currentWaypointRight].InverseTransformPoint(this.myTransform.position);
				this.RelativeWaypointPositionLeft = this.waypointsLeft[this.currentWaypointLeft].InverseTransformPoint(this.myTransform.position);
				this.clampOffsetL = Mathf.Abs(this.waypointsLeft[this.currentWaypointLeft].InverseTransformPoint(this.waypoints[this.currentWaypoint].position).x);
				this.clampOffsetR = Mathf.Abs(this.waypointsRight[this.currentWaypointRight].InverseTransformPoint(this.waypoints[this.currentWaypoint].position).x);
			}
			// Left-edge offset keeps x >= 0 and right-edge offset keeps x <= 0 by zeroing x on the
			// other side.
			this.relativeLWPosition = ((this.relativeLWPosition.x < 0f) ? new Vector3(0f, this.relativeLWPosition.y, this.relativeLWPosition.z) : this.relativeLWPosition);
			this.relativeRWPosition = ((this.relativeRWPosition.x > 0f) ? new Vector3(0f, this.relativeRWPosition.y, this.relativeRWPosition.z) : this.relativeRWPosition);
		}

		private void CheckWrongWay()
		{
			// Uses the velocity direction, or the kart's facing when CarSpeed is 1 or less; a dot
			// product below -0.5 means more than 120 degrees away from the segment waypoint's
			// forward.
			bool sentidoContrario = Vector3.Dot(this.waypoints[this.currentWaypointS].forward, (this.carInputs.CarSpeed <= 1f) ? this.myTransform.forward : this.carInputs.body.velocity.normalized) < -0.5f;
			// lastWrongWay changes, and OnWrongWay fires, only on a change and only while a
			// handler is subscribed; with none it stays false and never blocks lap progress.
			if (this.OnWrongWay != null && this.lastWrongWay != sentidoContrario)
			{
				this.lastWrongWay = sentidoContrario;
				this.OnWrongWay(this.lastWrongWay);
			}
		}

		/// <summary>
		/// Builds the helper once, named from the kart's instance ID and name, and parents it under
		/// the IRDSWPManager singleton when one exists.
		/// </summary>
		private void CreateCurrentWaypointTransform()
		{
			if (this.currentWaypointTransform == null)
			{
				this.currentWaypointTransform = new GameObject().transform;
				this.currentWaypointTransform.name = this.myTransform.GetInstanceID().ToString() + "_CurrentWP_" + this.myTransform.name;
				if (IRDSMonobehaviorSingleton<IRDSWPManager>.Instance != null)
				{
					this.currentWaypointTransform.parent = IRDSMonobehaviorSingleton<IRDSWPManager>.Instance.transform;
				}
			}
		}

		/// <summary>
		/// Follows myMainTrackInitial from nextTrack, appending each track number until the value
		/// is 0 or less; the list ends with the track entered from the main line, which
		/// NavigateToWaypoints reads first.
		/// </summary>
		private void AddNextTrackToPath()
		{
			while (this.nextTrack > 0)
			{
				this.nextTrackPath.Add(this.nextTrack);
				this.nextTrack = this.manager.mainManager[this.nextTrack - 1].myMainTrackInitial;
			}
		}

		/// <summary>
		/// Clears the per-frame flags; while Time.timeScale is 0 FixedUpdate does not run, so the
		/// look-ahead and one navigation step run here. The standings value is then recomputed
		/// every frame.
		/// </summary>
		private void Update()
		{
			this.loHeRespawneadoHaciaAtras = false;
			this.numEntradasPorFrame = 0;
			if (Time.timeScale == 0f)
			{
				this.carControllerAI.GetLookahead();
				this.fixedUpdate();
			}
			this.GetCarPositionOnTrack();
		}

		private void FixedUpdate()
		{
			this.fixedUpdate();
		}

		/// <summary>
		/// Turns the segment indices into a negated distance from start, more negative being
		/// further along, and passes SetPosition a lap-adjusted value.
		/// </summary>
		private void GetCarPositionOnTrack()
		{
			// Fraction through the segment: previous waypoint z = 6 and segment waypoint z = -4
			// give length -10 and fraction 0.4; a zero length gives 0.
			float longitudSegmento = this.RelativeWaypointPositionSideways.z - this.RelativeWaypointPositionPrevious.z;
			float fraccionSegmento = (longitudSegmento == 0f) ? 0f : (this.RelativeWaypointPositionSideways.z / longitudSegmento);
			// On a subtrack the distance is shifted by the main-track distance at the subtrack's
			// myRealMainTrackInitialWaypoint.
			float ajusteDistancia = (this.currentTrack > 0) ? -this.manager.waypointsManager.SegmentDistanceFromStart1[this.manager.mainManager[this.currentTrack - 1].myRealMainTrackInitialWaypoint] : 0f;
			// Interpolates only when previous is below the segment index: distances 90 and 100
			// with fraction 0.4 give -100 + 10 × 0.4 = -96. Across the wrap, or when equal, only
			// the segment waypoint's distance is used.
			if (this.previousWaypoint < this.currentWaypointS)
			{
				this.carControllerAI.myDistance = -this.SegmentDistanceFromStart[this.currentWaypointS] + (this.SegmentDistanceFromStart[this.currentWaypointS] - this.SegmentDistanceFromStart[this.previousWaypoint]) * fraccionSegmento + ajusteDistancia;
			}
			else
			{
				this.carControllerAI.myDistance = -this.SegmentDistanceFromStart[this.currentWaypointS] + ajusteDistancia;
			}
			if (!this.carControllerAI.GetEndRace())
			{
				// Each completed lap subtracts 1.5 main-track lengths and half the car depth comes
				// off too, so a kart one lap ahead always gets the lower value.
				this.carControllerAI.SetPosition(this.carControllerAI.myDistance - (float)(this.Lap - 1) * 1.5f * this.manager.waypointsManager.SegmentDistanceFromStart1[this.manager.waypointsManager.numSegments - 1] - this.carControllerAI.GetCarDepth() / 2f);
				// Before lap tracking starts on lap 1, the value is the distance to the lap
				// waypoint instead.
				if (this.currentWaypointLaps == 0 && this.Lap == 1)
				{
					this.carControllerAI.SetPosition(this.RelativeWaypointPositionLaps.magnitude);
				}
			}
		}

		public void InitPitsStop()
		{
			this.countedLapOnPits = false;
		}

		/// <summary>
		/// Raised by CheckWrongWay with the new wrong-way state.
		/// </summary>
		public event IRDSNavigateTWaypoints.BoolParameterDelegate OnWrongWay;

		public event IRDSNavigateTWaypoints.BoolParameterDelegate OnOverrideMaxSpeed;

		public event IRDSNavigateTWaypoints.NoParameterDelegate OnEnterPits;

		public event IRDSNavigateTWaypoints.NoParameterDelegate OnExitPits;

		public event IRDSNavigateTWaypoints.NoParameterDelegate OnLapCompleted;

		/// <summary>
		/// Raised after OnLapCompleted with the Lap value just reached.
		/// </summary>
		public event IRDSNavigateTWaypoints.IntParameterDelegate OnLapCompletedValue;

		public event IRDSNavigateTWaypoints.NoParameterDelegate OnPitsStop;

		public bool onPits;

		public bool countedLapOnPits;

		public bool debugMode;

		public int currentWaypoint;

		public int currentWaypointRight;

		public int currentWaypointLeft;

		public int currentWaypointRightOnCar;

		public int currentWaypointLeftOnCar;

		/// <summary>
		/// Segment index: the waypoint whose plane the kart reaches next; drives standings
		/// distance, on-car edge lookups and the wrong-way check.
		/// </summary>
		public int currentWaypointS;

		/// <summary>
		/// Lap waypoint index; 0 means lap tracking has not started or was reset, and going past
		/// the last index completes a lap.
		/// </summary>
		public int currentWaypointLaps;

		public int currentWaypointB;

		public int currentWaypointPit;

		public int previousWaypoint;

		public int previousWaypointSteer;

		/// <summary>
		/// End of the window of waypoints whose max speeds are kept computed, about a fifth of the
		/// lap ahead of the segment index.
		/// </summary>
		public int currentWaypointsForSpeed;

		public int lastWaypointsForSpeed;

		/// <summary>
		/// 0 for the main track, otherwise the 1-based subtrack number in manager.mainManager.
		/// </summary>
		public int currentTrack;

		public int nextTrack;

		/// <summary>
		/// Half-width of the lap gate; 0 disables the sideways check.
		/// </summary>
		public float lapCounterWidth = 50f;

		public float waypointTimer;

		public float clampOffsetL;

		public float clampOffsetR;

		public Vector3 RelativeWaypointPosition = Vector3.zero;

		public Vector3 RelativeWaypointPositionRight = Vector3.zero;

		public Vector3 RelativeWaypointPositionLeft = Vector3.zero;

		public Vector3 RelativeWaypointPositionRightOnCar = Vector3.zero;

		public Vector3 RelativeWaypointPositionLeftOnCar = Vector3.zero;

		public Vector3 RelativeWaypointPositionSideways = Vector3.zero;

		public Vector3 RelativeWaypointPositionLaps = Vector3.zero;

		public Vector3 RelativeWaypointPositionPrevious;

		public Vector3 relativeRWPosition = Vector3.zero;

		public Vector3 relativeLWPosition = Vector3.zero;

		/// <summary>
		/// Planned subtrack numbers, filled by AddNextTrackToPath and read from the end.
		/// </summary>
		public List<int> nextTrackPath = new List<int>();

		private bool puedoHacerLap = true;

		public int[] managerCurrentWaypointLeft;

		public int[] managerCurrentWaypointRight;

		/// <summary>
		/// Cumulative distance at each waypoint of the loaded track.
		/// </summary>
		public float[] SegmentDistanceFromStart;

		public float[] radius;

		public float[] radiusHill;

		public float[] bankedAngle;

		public List<Transform> waypoints;

		public List<Transform> waypointsRight;

		public List<Transform> waypointsLeft;

		private bool lastWrongWay;

		private Transform currentWaypointTransform;

		private Transform myTransform;

		private IRDSCarControllerAI carControllerAI;

		private IRDSCarControllInput carInputs;

		private IRDSManager manager;

		private ColisionesCoche miColisionesCoche;

		private CochePhoton m_cochePhoton;

		/// <summary>
		/// Calls to fixedUpdate since the last Update.
		/// </summary>
		private int numEntradasPorFrame;

		private bool limitar;

		/// <summary>
		/// Time.time of the last main-track SwitchTrack.
		/// </summary>
		private float heHechoSwitchtrackEnTiempo;

		private bool deboActualizarWaypointVuelta;

		/// <summary>
		/// True only within the step that completed a lap.
		/// </summary>
		private bool heSumadoVuelta;

		/// <summary>
		/// Set by a backward respawn in fixedUpdate, cleared by Update.
		/// </summary>
		private bool loHeRespawneadoHaciaAtras;

		public delegate void BoolParameterDelegate(bool wrongWay);

		public delegate void IntParameterDelegate(int number);

		public delegate void NoParameterDelegate();
	}
}
