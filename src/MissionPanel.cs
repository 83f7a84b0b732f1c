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
		Init();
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

	// Shows curIndex's mission; the button shows its time to take it (mode 1) or the reward to get.
	void Init()
	{
		MissionConfig m = GameData.GetInstance().MissionData[curIndex];
		MissionTitle.text = m.title;
		MissionDesc.text = m.desc;
		MissionReward.text = m.reward.ToString();
		ButtonTxt.text = mode == 1 ? GameUtil.ConvertToTimeStr(m.time) : "Get";
		for (int i = 0; i < pics.Count; i++)
		{
			pics[i].SetActive(i + 1 == curIndex);
		}
	}

	public void OutToAndFreshIn()
	{
		Sequence seq = DOTween.Sequence();
		seq.Append(bg.DOAnchorPos(new Vector2(0, 1800), 0.3f).SetEase(Ease.OutSine));
		seq.AppendCallback(delegate ()
		{
			// A mission still running was not completed: the panel just closes.
			if (UserData.GetInstance().GetCurMission() != 0)
			{
				Destroy(this.gameObject);
				return;
			}
			mode = 1;
			curIndex = UserData.GetInstance().RandMission();
			Init();
			StartCoroutine(IntoAct1());
		});
		seq.SetAutoKill(true);
		seq.Play();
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
			// After completing, OutToAndFreshIn offers a new mission in the same panel.
			UserData.GetInstance().CompleteMission(curIndex);
			OutToAndFreshIn();
		}
	}

	public void OnClickClose()
	{
		OutToAct();
	}
}
