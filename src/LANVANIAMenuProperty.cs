/*
 * Component holding six boolean menu flags, each set per object in the Inspector.
 */
using UnityEngine;

public class LANVANIAMenuProperty : MonoBehaviour {
  public bool Resident;
  public bool NonMaskable;
  public bool Modal;
  public bool Passive;
  public bool DimBackground;
  public bool BlurBackground;
}
