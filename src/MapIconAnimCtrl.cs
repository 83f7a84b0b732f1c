/*
 * Bobs a map icon up and down above a shadow that pulses in scale, and both loops run forever in
 * step.
 */
using UnityEngine;
using DG.Tweening;

public class MapIconAnimCtrl : MonoBehaviour {
	public RectTransform Shadow;
	private RectTransform myTransform;

	// Use this for initialization
	void Awake () {
		myTransform = transform as RectTransform;
		// With world position kept, the shadow becomes the icon's sibling, so the icon's motion no
		// longer moves it.
		Shadow.SetParent (myTransform.parent, true);
	}
	
	void Start () 
	{
		Anim ();
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	private void Anim()
	{
		// The icon swings between +30 and -20 from its placed spot every 1.4 s, and the shadow is
		// largest, at 1.06, when the icon is lowest.
		myTransform.localPosition += new Vector3 (0, 30, 0);
		Shadow.localScale = new Vector3 (0.96f, 0.96f, 0.96f);

		Sequence sequence = DOTween.Sequence();
		sequence.Append(myTransform.DOBlendableLocalMoveBy(new Vector3(0,-50,0),0.7f).SetEase(Ease.Linear));
		sequence.Append(myTransform.DOBlendableLocalMoveBy(new Vector3(0,50,0),0.7f).SetEase(Ease.Linear));
		sequence.SetLoops(-1);
		sequence.SetAutoKill(true);
		sequence.Play();
		
		Sequence sequence2 = DOTween.Sequence();
		sequence2.Append(Shadow.DOScale(new Vector3(1.06f,1.06f,1.06f),0.7f).SetEase (Ease.Linear));
		sequence2.Append(Shadow.DOScale(new Vector3(0.96f,0.96f,0.96f),0.7f).SetEase (Ease.Linear));
		sequence2.SetLoops(-1);
		sequence2.SetAutoKill(true);
		sequence2.Play();
	}


}
