/*
 * Declares an Android variant that adds nothing, so IDGameCenterWrapper's inherited behavior
 * applies unchanged.
 */
using UnityEngine;

public class IDGameCenterWrapperAndroid : IDGameCenterWrapper
{

}
