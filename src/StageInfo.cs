/*
 * Shows the briefing for the level held in GameConfig.config: its number and three task lines.
 * Start fills the texts, moves the panel 1700 up off-screen and, after 0.3 s, eases it to (0,100);
 * it also pushes itself on LayerOderManager, and OnDestroy removes it. OnClickOK slides the panel
 * out toward the game or a gift panel. OnBack slides it out and destroys it.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using UnityEngine.UI;

public class StageInfo : MonoBehaviour,LayerOderInterface {
	public Text level;
	public Text task1;
	public Text task2;
	public Text task3;
	
	public RectTransform bg;

	// Use this for initialization
	void Start () {
		Init ();
		bg.anchoredPosition += new Vector2 (0, 1700);
		StartCoroutine (IntoAct ());

		LayerOderManager.GetInstance ().Push (this);
	}

	void OnDestroy()
	{
		LayerOderManager.GetInstance ().Remove (this);
	}

	public void OnBack()
	{
		OutToAct ();
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	private void Init()
	{
		if (GameShare.CurMode == 1) {
						level.text = "LEVEL " + GameConfig.config.levelId; 
				} else {
						// Super level ids start above 1000, so 1003 is shown as LEVEL 3.
						level.text = "LEVEL " + (GameConfig.config.levelId - 1000); 
				}
		// Task one always uses type 1 with the score target; the other two take their type from
		// config.
		task1.text = GameData.GetInstance ().GetTaskDesc (1, GameConfig.config.taskOneScore);
		task2.text = GameData.GetInstance ().GetTaskDesc (GameConfig.config.taskTwoType, GameConfig.config.taskTwoNum);
		task3.text = GameData.GetInstance ().GetTaskDesc (GameConfig.config.taskThreeType, GameConfig.config.taskThreeNum);
	}

	public void OnClickOK()
	{
		OutToGame ();
	}
	
	public IEnumerator IntoAct(){
		yield return new WaitForSeconds (0.3f);
		bg.DOAnchorPos(new Vector2(0,100),0.3f).SetEase(Ease.OutBack);
	}
	
	public void OutToGame(){
		Sequence sequence = DOTween.Sequence();
		sequence.Append(bg.DOAnchorPos(new Vector2(0,1800),0.3f).SetEase(Ease.OutSine));
		sequence.AppendCallback (delegate {
			// The panel is not destroyed on this path and stays off-screen at y 1800.
			if (!SDKManager.IsGiftAvilable())
			{
				BaseAllSceneSingleton<MSGCenter>.GetInstance().RunListener("Msg_GoTo","game");
			}else{
				GameObject panel = GameObject.Instantiate(LoadingManager.GetInstance().GetObject("prefab/ui/giftPanel")as GameObject);
				panel.transform.SetParent(transform.parent,false);
				panel.transform.SetAsLastSibling();
			}
		});
		sequence.SetAutoKill (true);
		sequence.Play ();
	}

	public void OutToAct(){
		Sequence sequence = DOTween.Sequence();
		sequence.Append(bg.DOAnchorPos(new Vector2(0,1800),0.3f).SetEase(Ease.OutSine));
		sequence.AppendCallback (delegate {
		    Destroy(this.gameObject);
		});
		sequence.SetAutoKill (true);
		sequence.Play ();
	}
}
