/*
 * Enables the Animator on this object when the component starts. When OnAnimationComplete is
 * invoked, it passes this component's delay to the main game's updateAnimation.
 */
using UnityEngine;
using System.Collections;

public class AnimationController : MonoBehaviour {
	
	public float delay = 0;
	
	private Animator animator;
	
	public AnimationController() {
		
	}

	// Use this for initialization
	void Start () {
		if(animator==null) {
			animator = gameObject.GetComponent<Animator>();
			animator.enabled = true;
		}
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	public void OnAnimationComplete() {
        com.velvovik.solitaire.MainGame.instance.updateAnimation (delay);
	}
	
	IEnumerator playAnimation(float delay){
		yield return new WaitForSeconds(delay);
		animator.enabled = true;
	}
	
}
