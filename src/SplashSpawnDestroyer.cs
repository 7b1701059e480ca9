using UnityEngine;

public class SplashSpawnDestroyer : MonoBehaviour {

	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
	    if(transform.childCount == 0)
        {
            Destroy(gameObject);
        }
	}
}
