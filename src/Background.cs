/*
 * Holds two background images that MenuMain shows and hides as an opposite pair.
 */
using UnityEngine;
using UnityEngine.UI;

public class Background : MonoBehaviour
{
	public Image backgroundMain;
	public Image background;
}
