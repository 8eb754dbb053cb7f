/*
 * Subclass of IDCloudManager with no members of its own.
 */
using UnityEngine;

public class IDCloudManagerAndroid : IDCloudManager
{
	
}
