/*
 * Holds a public, serialized array of colors on a GameObject.
 */
using UnityEngine;

public class ColorContainer : MonoBehaviour {

	public Color[] colors;
}
