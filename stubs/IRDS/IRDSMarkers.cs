// Stand-in for iRDS's marker components: IRDSBackFireFinder marks an exhaust, IRDSObjectDepthPointFinder the "Depth" point ahead of a car that the cameras aim at.
using UnityEngine;

public class IRDSBackFireFinder : MonoBehaviour
{
}

public class IRDSObjectDepthPointFinder : MonoBehaviour
{
}
