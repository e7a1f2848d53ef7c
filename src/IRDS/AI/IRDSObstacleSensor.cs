/*
 * Keeps the root car AI's obstacle list in step with a trigger sensor: tagged colliders entering
 * the trigger are added, and a coroutine prunes entries once per second. The list is shared by
 * reference, so removals here change the car AI's list. Each pass checks one entry and drops it if
 * it is null or lies outside the sensor's bounds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace IRDS.AI {
	public class IRDSObstacleSensor : MonoBehaviour {
		public Collider obstacleSensor;
		private WaitForSeconds waitForSecs = new WaitForSeconds(1f);
		private int currentCheck = 0;
		private IRDSCarControllerAI carAI;
		private List<IRDSObstacle> myObstacles;

		// Start is called before the first frame update
		void Start() {
			carAI = transform.root.GetComponent<IRDSCarControllerAI>() as IRDSCarControllerAI;

			if (carAI != null) {
				myObstacles = carAI.obstacleVars;

				waitForSecs = new WaitForSeconds(1f);
				StartCoroutine(CheckForOpponents());
			}
		}

		void OnTriggerEnter(Collider other) {
			if (other.CompareTag("obstacle") || other.CompareTag("flag")) {
				IRDSObstacle carController = other.transform.GetComponent<IRDSObstacle>() as IRDSObstacle;

				if (carController == null) {
					// Falls back to the component on the collider's root object.
					carController = other.transform.root.GetComponent<IRDSObstacle>() as IRDSObstacle;
				}

				carAI.obstacleVars.Add(carController);
			}
		}

		IEnumerator CheckForOpponents() {
			while (true) {
				yield return waitForSecs; //1 sec check

				if (myObstacles.Count > 0) {
					// Wraps the index to zero once the list has shrunk below it.
					if (currentCheck >= myObstacles.Count || currentCheck < 0) {
						currentCheck = 0;
					}

					if (myObstacles[currentCheck] == null) {
						myObstacles.RemoveAt(currentCheck);
						currentCheck++;
					} else {
						if (!obstacleSensor.bounds.Contains(myObstacles[currentCheck].MyTransform.position)) {
							myObstacles.RemoveAt(currentCheck);
							// Decrementing before the increment below keeps the index in place, so
							// removing index 2 checks the entry that moved into index 2 next.
							currentCheck--;
						}

						currentCheck++;
					}
				}
			}
		}
	}
}
