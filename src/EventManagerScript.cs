/*
 * A single scene-wide instance that holds a pool of event objects and a popup object, with methods
 * to pick, show and remove events.
 */
using UnityEngine;
using System.Collections.Generic;

public class EventManagerScript : Singleton<EventManagerScript> {

	public List<GameObject> eventPull;
	public GameObject popEvent; 

	public GameObject PickEventInEventPull(List<GameObject>events){

		return null;
	}

	public void PopEvent(GameObject ev){
		
	}

	public void DestroyEvent(){

	}
}
