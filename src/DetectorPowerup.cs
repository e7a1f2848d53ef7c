/*
 * Holds a public Powerup reference and has no behaviour of its own.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class DetectorPowerup : MonoBehaviour
{
    public Powerup powerup;
}
