using UnityEngine;
using com.velvovik.solitaire.ui;

public class AnimationGotcha : MonoBehaviour {
    public UIGotchaPanel gotchaPanel;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	/// <summary>
	/// Called by an animation event on completion; tells the gotcha panel the animation has
	/// finished.
	/// </summary>
	public void OnAnuimationComplete() {
        gotchaPanel.AnimationFinished();
	}
}
