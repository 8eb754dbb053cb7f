/*
 * Subclass of IDCloudManager that only inherits its behaviour.
 */
using UnityEngine;

public class IDCloudManagerWP : IDCloudManager
{
	
}
