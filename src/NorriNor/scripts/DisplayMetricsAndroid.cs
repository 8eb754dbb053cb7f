/*
 * Empty class with no members that holds no display data.
 */
using UnityEngine;

public class DisplayMetricsAndroid
{
}
