/*
 * Subclass of IDCloudManager that adds nothing and inherits all of its behaviour.
 */
using UnityEngine;

public class IDCloudManagerAmazon : IDCloudManager
{

}
