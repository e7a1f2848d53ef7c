/*
 * Component whose Start and Update are empty, so it has no behaviour at runtime.
 */
using Rewired;
using UnityEngine;
public class LaserUI : MonoBehaviour
{
    private void Start()
    {

    }

    private void Update()
    {

    }
}
