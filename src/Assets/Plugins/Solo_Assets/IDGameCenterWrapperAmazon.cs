/*
 * Declares an Amazon variant that adds nothing, so IDGameCenterWrapper's inherited behavior
 * applies unchanged.
 */
using UnityEngine;
using GameCircleSDK;

public class IDGameCenterWrapperAmazon : IDGameCenterWrapper
{
	
}
