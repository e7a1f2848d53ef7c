/*
 * Reads and caches base driving stats for each car once, when the object is constructed. Each
 * car's prefab is loaded from Resources by its Coches name, and its VehicleController and
 * Rigidbody supply top speed, drive force, brake force, mass and tire friction.
 */
using EVP;
using UnityEngine;


public class ManagerStatsCoches
{

    public struct DatosBaseCoche
    {
        public float velocidad;
        public float motor;
        public float freno;
        public float peso;
        public float neumaticos;

        public DatosBaseCoche(float velocidad, float motor, float freno, float peso, float neumaticos)
        {
            this.velocidad = velocidad;
            this.motor = motor;
            this.freno = freno;
            this.peso = peso;
            this.neumaticos = neumaticos;
        }
    }
    /// <summary>
    /// Indexed by the int value of a Coches member; filled once in the constructor.
    /// </summary>
    DatosBaseCoche[] statsBaseCoches;

    public ManagerStatsCoches()
    {
        CrearArrayDeStatsBaseDeLosCoches();
    }

    void CrearArrayDeStatsBaseDeLosCoches()
    {
        // The last enum name gets no entry: if Coches had 6 names, only values 0 to 4 are loaded.
        // Each name must match a prefab under Resources with both components, or the lookups below
        // fail.
        int numeroDeCoches = System.Enum.GetNames(typeof(Coches)).Length - 1;
        statsBaseCoches = new DatosBaseCoche[numeroDeCoches];

        for (int i = 0; i < numeroDeCoches; i++)
        {
            GameObject aux = Resources.Load(((Coches)i).ToString()) as GameObject;
            VehicleController cocheaux = aux.GetComponent<VehicleController>();
            Rigidbody rigidbodyaux = aux.GetComponent<Rigidbody>();

            statsBaseCoches[i].velocidad = cocheaux.maxSpeedForward;
            statsBaseCoches[i].motor = cocheaux.maxDriveForce;
            statsBaseCoches[i].freno = cocheaux.maxBrakeForce;
            statsBaseCoches[i].peso = rigidbodyaux.mass;
            statsBaseCoches[i].neumaticos = cocheaux.tireFriction;
        }
    }

    /// <summary>
    /// Returns a copy of the cached struct; passing the last Coches value is outside the array.
    /// </summary>
    public DatosBaseCoche DimeDatosBaseDeCoche(Coches coche)
    {
        return statsBaseCoches[((int)coche)];
    }
}
