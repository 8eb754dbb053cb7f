// Stands in for Unity's standard image effects (MotionBlur, ColorCorrectionCurves, AntialiasingAsPostEffect): camera components that hold what the game sets; nothing is drawn.
using UnityEngine;

public class MotionBlur : MonoBehaviour
{
	public float blurAmount;
}

public class ColorCorrectionCurves : MonoBehaviour
{
}

public class AntialiasingAsPostEffect : MonoBehaviour
{
}
