/*
 * When the race starts, copies every child SyncEstadoOnlinePowerup's pwUp into
 * GameManager.instance.powerUps. Each one gets a random type from the current race's list, using
 * numeroActualDeCarrera minus one as index.
 */
using UnityEngine;

public class ManagerPowerupsCircuito : MonoBehaviour
{
    void Start()
    {
        SyncEstadoOnlinePowerup[] powerups = GetComponentsInChildren<SyncEstadoOnlinePowerup>();

        GameManager.instance.powerUps = new Powerup[powerups.Length];

        int j = 0;
        foreach (SyncEstadoOnlinePowerup po in powerups)
        {
            GameManager.instance.powerUps[j] = po.pwUp;
            GameManager.instance.powerUps[j].tipoPowerup = Config.powerupsEnCarrera[Config.numeroActualDeCarrera - 1][Random.Range(0, Config.powerupsEnCarrera[Config.numeroActualDeCarrera-1].Length)];
            j = j + 1;
        }
    }
}
