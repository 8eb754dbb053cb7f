/*
 * Subclass of IDCloudManager that defines no members.
 */
using UnityEngine;

public class IDCloudManageriOS : IDCloudManager
{
	
}
