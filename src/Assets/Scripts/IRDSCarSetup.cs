/*
 * Holds per-car setup data: a tire-settings flag, a selection index and logo textures.
 */
using UnityEngine;

public class IRDSCarSetup : MonoBehaviour
{
    public bool individualTireSettings;
    public int selection;
    public Texture2D[] logos;
}
