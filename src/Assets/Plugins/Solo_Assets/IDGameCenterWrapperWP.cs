/*
 * Declares a WP variant that adds nothing, so IDGameCenterWrapper's inherited behavior applies
 * unchanged.
 */
using UnityEngine;


public class IDGameCenterWrapperWP : IDGameCenterWrapper
{

}
