using UnityEngine;
using System.Collections;
using DG.Tweening;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// Mission dialog. Mode 1 accepts curIndex, and any other mode completes it. Both values are set by
/// the caller right after Instantiate.
/// </summary>
public class MissionPanel : MonoBehaviour, LayerOderInterface
{
	public Text ButtonTxt;
	public Text MissionTitle;
	public Text MissionDesc;
	public Text MissionReward;
	public RectTransform bg;
	public List<GameObject> pics = new List<GameObject>();

	public int curIndex { get; set; }

	public int mode { get; set; }

	// Use this for initialization
	void Start()
	{
		LayerOderManager.GetInstance().Push(this);
		bg.anchoredPosition += new Vector2(0, 1700);

		StartCoroutine(IntoAct());
	}

	void OnDestroy()
	{
		LayerOderManager.GetInstance().Remove(this);
	}

	public void OnBack()
	{
		OnClickClose();
	}

	// Update is called once per frame
	void Update()
	{
	}

	public IEnumerator IntoAct()
	{
		yield return new WaitForSeconds(0.3f);
		bg.DOAnchorPos(new Vector2(0, 100), 0.3f).SetEase(Ease.OutBack);
	}

	public IEnumerator IntoAct1()
	{
		yield return new WaitForSeconds(0.1f);
		bg.DOAnchorPos(new Vector2(0, 100), 0.3f).SetEase(Ease.OutBack);
	}

	public void OutToAct()
	{
		Sequence seq = DOTween.Sequence();
		seq.Append(bg.DOAnchorPos(new Vector2(0, 1800), 0.3f).SetEase(Ease.OutSine));
		seq.AppendCallback(delegate ()
		{
			Destroy(this.gameObject);
		});
		seq.SetAutoKill(true);
		seq.Play();
	}

	public void OutToAndFreshIn()
	{
	}

	public void OnClickMid()
	{
		if (mode == 1)
		{
			// The panel is destroyed only after the 0.3s slide-out, so GetMission still runs on a
			// live object.
			OutToAct();
			UserData.GetInstance().GetMission(curIndex);
		}
		else
		{
			// The panel stays open after completing, because OutToAndFreshIn does nothing.
			UserData.GetInstance().CompleteMission(curIndex);
			OutToAndFreshIn();
		}
	}

	public void OnClickClose()
	{
		OutToAct();
	}
}
