using UnityEngine;

/// <summary>
/// A slider of the settings screen that stands on one of quantizationCount steps, from 1 up.
/// </summary>
public class Slider3D : MonoBehaviour {
	
	public int quantizationCount = 8;
	public int quantizationValue = 1;
	
	public void SetQuantizationValue(int value)
	{
		quantizationValue = Mathf.Clamp(value, 1, quantizationCount);
	}
}
