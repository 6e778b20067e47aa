/*
 * Scrolls one parallax layer's plans to the left and moves each plan to the back once it passes a
 * threshold. Update eases speed toward the shared parallax speed times this layer's coefficient,
 * and moves the plans while the speed is positive. GenerateEvent queues a prefab for the next plan
 * that wraps.
 */
using UnityEngine;

public class ParallaxScript : MonoBehaviour {

	public GameObject[] parts;
	public Sprite[] sprites;
	public int index;
	public float posXparallaxplantoset;

	public float speedlerptime;
  float speed = 0.0f;
  public bool switchSpriteActivation;

  DecorsManagerScript dm;

  private GameObject _nextEvent = null;
  private bool goUp = false;

	void Awake () {
    dm = DecorsManagerScript.Instance;
    speed = 0.0f;
	}
	
	// Update is called once per frame
	void Update () {
	
    //smooth parallax speed
    if(dm.caravaneIsWalking){
      speed = Mathf.Lerp(speed,dm.speedParallax * (dm.coefspeedPlans[index]),speedlerptime * Time.deltaTime); 
    }
    else{
      // Stopping eases toward zero five times faster than starting.
      speed = Mathf.Lerp(speed,0,speedlerptime*5 * Time.deltaTime);
    }

    if (speed > 0) {
      MovePlan ();
    }
	}

	void MovePlan(){
		foreach(GameObject g in parts){

      Transform planHolder = g.transform.FindChild("Plan");
			//move parallax
			planHolder.Translate(-1*Vector3.right * speed * Time.deltaTime,Space.Self); 

      //exception for parts that have no movements
      if(g.transform.parent.name != "Plan Epave"){

        //repop plan
        if (planHolder.localPosition.x <= -posXparallaxplantoset){
				  // Removes any event placed on this plan during its previous pass.
				  Transform daughter = planHolder.transform.FindChild("Image/Event"); // try destroy event
          if (daughter != null)
            GameObject.Destroy(daughter.gameObject);
				    //move plan behind
          planHolder.localPosition += new Vector3(posXparallaxplantoset*3,0,0);

				  //switch random sprite
          if (switchSpriteActivation && sprites.Length > 0){
            planHolder.FindChild("Image").GetComponent<SpriteRenderer>().sprite = sprites[Random.Range(0,sprites.Length)];
          }

          // Only the first plan to wrap after GenerateEvent gets the queued event, and clearing it
          // keeps the event from being placed twice.
          if (_nextEvent != null) {
            GameObject ev = Instantiate(_nextEvent);
            _nextEvent = null;
            ev.transform.SetParent(planHolder.FindChild("Image"));
            float y = (goUp) ? 0.5f : 0f;
            goUp = false;
            ev.transform.localPosition = new Vector3(0,y,-1);
            ev.name = "Event";
          }
        }
      }
		}
	}

  /// <summary>
  /// Queues one prefab, and a second call before any plan wraps replaces it.
  /// </summary>
  public void GenerateEvent(GameObject prefab, bool up = false) {
    _nextEvent = prefab;
    goUp = up;
  }
}
