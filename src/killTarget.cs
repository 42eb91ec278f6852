/*
 * Ends the game when a car hits the civilian while zombies remain, by setting SafeZone's game-over
 * flag and message.
 */
using UnityEngine;
using DG.Tweening;

public class killTarget : MonoBehaviour {

	void killRagdoll(){
		Rigidbody[] rigidbodies = transform.parent.gameObject.GetComponentsInChildren<Rigidbody>();
		Animator    anim		= transform.parent.gameObject.GetComponentInChildren<Animator>();

		foreach (Rigidbody rigidbody in rigidbodies) {
			// Making the bodies non-kinematic lets the ragdoll fall under physics.
			rigidbody.isKinematic = false;
		}
		anim.enabled 	 	= false;
	}

	void OnTriggerEnter(Collider coll)
	{
		if(coll.tag == "Car Collider" || coll.tag == "Chassis"){
			if(SafeZone.nbZombie > 0){
				killRagdoll();
				SafeZone.gameOver = true;
				SafeZone.gameOverMessage = "You killed the civilian";
			} 
		}
	}
}
