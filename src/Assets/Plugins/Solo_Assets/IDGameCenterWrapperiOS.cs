/*
 * Declares an iOS variant that adds nothing, so IDGameCenterWrapper's inherited behavior applies
 * unchanged.
 */
using UnityEngine;
using Prime31;

public class IDGameCenterWrapperiOS : IDGameCenterWrapper
{

}
