/*
 * Empty class with no members and no cloud logic.
 */
using UnityEngine;


public class IDCloudWrapperAmazon
{

}
