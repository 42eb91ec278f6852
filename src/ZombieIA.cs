using UnityEngine;
using System.Collections;

public class ZombieIA : MonoBehaviour {

	// Public declaration
	public NavMeshAgent nav;
	public Animator anim;
	public StateEnum state;
	public GameObject particleSplash;
	public bool alive = true;

	// Private declaration
	private Transform _target;
	private bool _startCoroutine ;
	private int _hits;
	private bool _isEating;

	public enum StateEnum {
		Idle = 0,
		Shamble = 1,
		Attack = 2,
		Eat = 3
	}

	/// <summary>
	/// Start this instance.
	/// </summary>
	void Start () {
		
		nav = GetComponent<NavMeshAgent> ();
		anim = this.GetComponentInChildren<Animator> ();

		// Set a destination
		_target = GameObject.Find ("Target").transform;
		nav.SetDestination (_target.transform.position);

		state = StateEnum.Shamble;
		anim.SetFloat ("Speed",1.0f);
		anim.Play ("shamble");
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	void Update () {

		if (nav.isActiveAndEnabled) {
			// look the target
			if ((!nav.pathPending && nav.remainingDistance <= 1.1f) || 
			    (nav.pathPending && Vector3.Distance(_target.transform.position, transform.position) <= 1.1f)) {
				if (state != StateEnum.Attack) {
					nav.Stop ();
					state = StateEnum.Attack;
				}
			} 
		}


		// Jump to the attack animation into a coroutine
		if (!_startCoroutine && state == StateEnum.Attack && alive) {
			StartCoroutine ("ChangeAttack");
		}
	}

	/// <summary>
	/// Coroutine to prevent too much animation trigger
	/// </summary>
	/// <returns>The attack.</returns>
	IEnumerator ChangeAttack(){

		_startCoroutine = true;
		string attackState;
		if (!_isEating) {
			// Random.Range with ints excludes the upper bound, so this picks "attack1" or
			// "attack2" only.
			attackState = "attack" + Random.Range (1, 3);
			if(!SafeZone.zombieTextShake){SafeZone.zombieTextShake = true;}
			anim.Play (attackState);
		} else {
			attackState = "eat" + Random.Range (1, 3);
			anim.Play(attackState);
		}
		// Waits one full clip length before counting a hit, so each attack or eat clip plays out
		// and _startCoroutine keeps Update from restarting it mid-clip.
		yield return new WaitForSeconds(anim.GetCurrentAnimatorStateInfo(0).length);
		_hits++;
		// The fourth completed attack (_hits reaches 4) kills the civilian and ends the round;
		// afterwards the zombie only plays eat clips.
		if(!_isEating && _hits > 3 && alive){
			_isEating = true;
			_target.GetComponentInChildren<Animator>().SetBool("isDead",true);
			SafeZone.gameOverMessage = "Zombies ate the civilian";
			SafeZone.gameOver = true;
		}
		_startCoroutine = false;

	}

	//kill the zombie
	void OnTriggerEnter(Collider coll)
	{
		if(coll.tag == "Car Collider" || coll.tag == "Chassis"){
			// The alive check makes a second hit from the car on the same zombie count only once
			// against the zombie total.
			if(alive){

				state                 = StateEnum.Idle;
				SafeZone.changeZombieNumber();

				// Stop the animation and the zombie
				anim.SetFloat ("Speed",0.0f);
				_startCoroutine       = false;
				_isEating 			  = false;
				// Disabling the animator freezes the pose; resetting the flags and hits stops any
				// pending attack from counting further.
				anim.enabled	      = false;
				GetComponent<AudioSource>().enabled = false;

				// Add the particles and update UI
				particleSplash.SetActive(true);
				_hits                 = 0;
				nav.Stop ();
				GetComponent<BoxCollider> ().enabled = false;
				alive = false;

			}
		}
	}
}
