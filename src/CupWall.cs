/*
 * Hits faster than 2 from anything not tagged Ball spawn the VFXLand prefab at the first contact
 * point and play a random Bonk sound.
 */
using UnityEngine;
using Core.Utils;

public class CupWall : MonoBehaviour {
    private void OnCollisionEnter2D(Collision2D collision)
    {
		if (collision.relativeVelocity.magnitude > 2 && collision.gameObject.tag != "Ball")
		{
            GameObject vfx = Resources.Load("VFXLand") as GameObject;
            GameObject vfx_instance = Instantiate(vfx) as GameObject;
            vfx_instance.transform.SetParent(transform, false);
            vfx_instance.transform.position = collision.contacts[0].point;

            // Integer Random.Range excludes 3, so one of Bonk0, Bonk1 or Bonk2 is found by name on
            // each hit.
            GameObject.Find("Bonk" + Random.Range(0, 3)).GetComponent<AudioSource>().Play();
        }
	}
}
