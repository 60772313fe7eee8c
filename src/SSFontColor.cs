/*
 * Copies the color field onto the renderer's material each frame.
 */
using UnityEngine;

public class SSFontColor : MonoBehaviour {
	
	public Color color;

	void Update () {
		renderer.material.color = color;
	}
}
