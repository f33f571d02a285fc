/*
 * Holds a single public integer field on a scene object.
 */
using UnityEngine;

public class Location : MonoBehaviour
{
	public int no;
}
