/*
 * Scene-wide shared settings that parallax layers read each frame to scroll.
 */
using UnityEngine;

public class DecorsManagerScript : Singleton<DecorsManagerScript> {

	public float speedParallax;
	public float[]coefspeedPlans;
	public bool caravaneIsWalking;
}
