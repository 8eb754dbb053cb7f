/*
 * Empty class containing no fields or methods.
 */
using UnityEngine;

public class IDCloudWrapperiOS
{
	
}
