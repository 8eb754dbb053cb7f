/*
 * Declares an Android TV variant that adds nothing, so IDGameCenterWrapper's inherited behavior
 * applies unchanged.
 */
using UnityEngine;

public class IDGameCenterWrapperAndroidTv : IDGameCenterWrapper
{

}
