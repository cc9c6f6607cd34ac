/*
 * Declares the ten DColorPalete values in the LorbeNix namespace, numbered 0 to 9 by order.
 */
using UnityEngine;

namespace LorbeNix
{ 
public enum DColorPalete
{
    MonoWarm_1, MonoCold_1,MonoAcid_1, DualWarm_1, DualCold_1,DualAcid_1, DualOpp_1, TriWarm_1, TriCold_1, TriAcid_1
}


}
