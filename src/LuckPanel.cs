/*
 * Runs a twelve-slice prize wheel: a spin, started from the spin button or after a watched video,
 * draws a weighted random slice, turns the wheel to it, and waits for the Get button to grant the
 * prize. Awake sums the slice weights once, and RandomRes compares a random number with
 * GetCondition's running sums to choose a LuckyData key. OnClickSpin or OnVideoSuccess keeps that
 * key in stopIndex and its config in configSend until OnClickGet reads them. While the wheel
 * turns, input is disabled; the Spin coroutine ends in SpinOver, which brings it back and shows
 * Get.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using UnityEngine.UI;
using System.Collections.Generic;

public class LuckPanel : MonoBehaviour, LayerOderInterface
{
	public RectTransform bg;
	public RectTransform Rotate;
	public GameObject BtnGet;
	public GameObject BtnSpin;
	public GameObject BtnVideo;
	public GameObject BtnBack;
	public GameObject BtnClose;
	public CanvasGroup canvas;

	public Button btnCoin;

	/// <summary>
	/// Spin divides 360 by this count, so each slice spans 30 degrees.
	/// </summary>
	private int GirdNum = 12;

	private int total;
	/// <summary>
	/// LuckyData key of the drawn slice, 1 to 12; it sets the wheel's end angle and is sent with
	/// Msg_SpinOver.
	/// </summary>
	private int stopIndex;

	private LuckyConfig configSend;

	void Awake()
	{
		// The message is global, so OnVideoSuccess checks videoPos before acting; OnDestroy
		// removes this listener.
		MSGCenter.GetInstance().Register("Msg_VideoSuccess", OnVideoSuccess);

		Total();
	}

	// Use this for initialization
	void Start()
	{
		Init();
		// Lifts the panel 1700 units above its layout spot so IntoAct can drop it back in with an
		// overshoot ease.
		bg.anchoredPosition += new Vector2(0, 1700);
		StartCoroutine(IntoAct());
		LayerOderManager.GetInstance().Push(this);
	}

	void OnDestroy()
	{
		MSGCenter.GetInstance().Remove("Msg_VideoSuccess", OnVideoSuccess);
		LayerOderManager.GetInstance().Remove(this);
	}

	public void OnBack()
	{
		// A spin turns both off, so the back key can't close the panel while the wheel turns or
		// before the prize is taken.
		if(canvas.interactable && BtnBack.activeSelf)
		{
			this.OutToAct();
		}
	}

	// Update is called once per frame
	void Update()
	{
	}

	void Init()
	{
		// A positive LuckyTime disables the spin button; with LuckyRest also positive the video
		// button replaces it, otherwise the disabled spin button stays shown.
		if (TimeManager.LuckyTime > 0)
		{
			BtnSpin.GetComponent<Button>().interactable = false;
			if (TimeManager.LuckyRest > 0)
			{
				BtnSpin.SetActive(false);
				BtnVideo.SetActive(true);
			}
			else
			{
				BtnSpin.SetActive(true);
				BtnVideo.SetActive(false);
			}
		}
		else
		{
			BtnSpin.GetComponent<Button>().interactable = true;
		}
	}

	public void OnClickSpin()
	{
		canvas.interactable = false;
		btnCoin.interactable = false;
		stopIndex = RandomRes();
		configSend = GameData.GetInstance().LuckyData[stopIndex];

		MicData data = new MicData("spin", false);

		MSGCenter.GetInstance().RunListener("PLAY_EFFECT", data);
		StartCoroutine(Spin(stopIndex));
		BtnBack.SetActive(false);
		BtnClose.SetActive(false);
	}

	public void OnClickVideo()
	{
		if (SDKManager.IsVedioAble())
		{
			SDKManager.videoPos = "luckwheel";
			SDKManager.PlayVedio();
		}
		else
		{
			GameObject obj = Instantiate(LoadingManager.GetInstance().GetObject("prefab/ui/tipsPanel")) as GameObject;
			obj.transform.SetParent(this.transform.parent, false);
			obj.GetComponent<TipsPanel>().txt = "Video is not ready yet!";
		}
	}

	public void OnVideoSuccess(object data)
	{
		// Other places can also play videos that send this message; only one started by
		// OnClickVideo, which sets this tag, starts a spin.
		if (SDKManager.videoPos == "luckwheel")
		{
			TimeManager.SpinVideo();
			canvas.interactable = false;
			btnCoin.interactable = false;
			stopIndex = RandomRes();
			configSend = GameData.GetInstance().LuckyData[stopIndex];

			MicData Videodata = new MicData("spin", false);

			MSGCenter.GetInstance().RunListener("PLAY_EFFECT", Videodata);
			StartCoroutine(Spin(stopIndex));
			BtnBack.SetActive(false);
			BtnClose.SetActive(false);
		}
	}

	public void OnClickGet()
	{
		MicData data = new MicData("zhuanpan", false);

		MSGCenter.GetInstance().RunListener("PLAY_EFFECT", data);
		GetReward();
		// Spin turns the wheel by a relative angle, so the wheel must start from zero for the
		// drawn slice to land in the right place.
		Rotate.localEulerAngles = new Vector3(0, 0, 0);
		// Setting LuckyTime to the limit makes the following Init disable the spin button.
		TimeManager.LuckyTime = TimeManager.LuckyTimeLimite;
		MSGCenter.GetInstance().RunListener("Msg_SpinOver", 0);
		BtnGet.SetActive(false);
		BtnSpin.SetActive(true);
		btnCoin.interactable = true;
		// Runs after the spin button is shown so it can disable it again or swap in the video
		// button.
		Init();
		BtnBack.SetActive(true);
		BtnClose.SetActive(true);
	}

	void GetReward()
	{
		if (configSend.rewardType == 1)
		{
			UserData.GetInstance().AddCoin(configSend.rewardNum);
			GameObject obj = Instantiate(LoadingManager.GetInstance().GetObject("prefab/ui/tipsPanel")) as GameObject;
			obj.transform.SetParent(this.transform.parent, false);
			obj.transform.SetAsLastSibling();
			obj.GetComponent<TipsPanel>().txt = "You got " + configSend.rewardNum + " coins!";
		}
		else if (configSend.rewardType == 2)
		{
			if (UserData.GetInstance().HaveOwnBow(configSend.rewardId))
			{
				// An owned item gives a quarter of its price in coins, truncated: a price of 1000
				// gives 250, a price of 10 gives 2.
				UserData.GetInstance().AddCoin((int)(GameData.GetInstance().bowData[configSend.rewardId].Price * 0.25f));
			}
			else
			{
				UserData.GetInstance().UnlockBow(configSend.rewardId, configSend.rewardTime);
			}
		}
		else if (configSend.rewardType == 3)
		{
			if (UserData.GetInstance().HaveOwnArrow(configSend.rewardId))
			{
				UserData.GetInstance().AddCoin((int)(GameData.GetInstance().arrowData[configSend.rewardId].Price * 0.25f));
			}
			else
			{
				UserData.GetInstance().UnlockArrow(configSend.rewardId, configSend.rewardTime);
			}
		}
		else if (configSend.rewardType == 4)
		{
			if (UserData.GetInstance().HaveOwnSight(configSend.rewardId))
			{
				UserData.GetInstance().AddCoin((int)(GameData.GetInstance().miaozhunqiData[configSend.rewardId].Price * 0.25f));
			}
			else
			{
				UserData.GetInstance().UnlockSight(configSend.rewardId, configSend.rewardTime);
			}
		}
		// Every non-coin reward, owned or new, opens the equipment preview for its type and id.
		if (configSend.rewardType != 1)
		{
			GameObject obj = Instantiate(LoadingManager.GetInstance().GetObject("prefab/ui/equipPanel")) as GameObject;
			obj.transform.SetParent(this.transform.parent, false);
			obj.transform.SetAsLastSibling();
			obj.GetComponent<ShowEquipPanel>().EquipType = configSend.rewardType;
			obj.GetComponent<ShowEquipPanel>().EquipId = configSend.rewardId;
		}
	}

	public void OnClickShopCoin()
	{
		OutToShop();
	}

	public void OnClickBack()
	{
		OutToAct();
	}

	public IEnumerator IntoAct()
	{
		yield return new WaitForSeconds(0.3f);
		bg.DOAnchorPos(new Vector2(0, 260), 0.3f).SetEase(Ease.OutBack);
	}

	public void OutToAct()
	{
		Sequence seq = DOTween.Sequence();
		// The panel is destroyed only after the 0.3-second slide up finishes.
		seq.Append(bg.DOAnchorPos(new Vector2(0, 1800), 0.3f).SetEase(Ease.OutSine));
		seq.AppendCallback(delegate ()
		{
			Destroy(this.gameObject);
		});
		seq.SetAutoKill(true);
		seq.Play();
	}

	public void OutToShop()
	{
		Sequence seq = DOTween.Sequence();
		seq.Append(bg.DOAnchorPos(new Vector2(0, 1800), 0.3f).SetEase(Ease.OutSine));
		seq.AppendCallback(delegate ()
		{
			GameObject obj = Instantiate(LoadingManager.GetInstance().GetObject("prefab/ui/shopPanel")) as GameObject;
			obj.transform.SetParent(this.transform.parent, false);
			obj.transform.SetAsLastSibling();
			Destroy(this.gameObject);
		});
		seq.SetAutoKill(true);
		seq.Play();
	}

	IEnumerator Spin(int index)
	{
		int res = index - 1;
		int circleNum = 8;
		int dur = 7;
		// Example: stopIndex 4 gives res 3 and angle 90, so the wheel turns by -(8 × 360 + 90) =
		// -2970 degrees, clockwise, over 7 seconds; key 1 needs no angle past the full turns.
		float angle = 360f / GirdNum * res;


		MicData data = new MicData("roll", false);

		MSGCenter.GetInstance().RunListener("PLAY_EFFECT", data);
		// FastBeyond360 keeps all eight full turns instead of the shortest path, and the blendable
		// rotate adds to the current rotation.
		Tweener tween = Rotate.DOBlendableRotateBy(new Vector3(0, 0, -circleNum * 360 - angle), dur, RotateMode.FastBeyond360).SetEase(Ease.InOutCirc);
		yield return tween.WaitForCompletion();
		SpinOver();
	}

	private void SpinOver()
	{
		// Only the canvas comes back here; the coin button, back and close stay off until
		// OnClickGet.
		canvas.interactable = true;
		BtnGet.SetActive(true);
		BtnSpin.SetActive(false);
		BtnVideo.SetActive(false);
		// Listeners get the drawn key here, and 0 once OnClickGet grants the prize.
		MSGCenter.GetInstance().RunListener("Msg_SpinOver", stopIndex);
		MicData data = new MicData("rollover", false);

		MSGCenter.GetInstance().RunListener("PLAY_EFFECT", data);
	}

	private int RandomRes()
	{
		// The int overload excludes the maximum, so rand is in 0 to total - 1.
		int rand = Random.Range(0, total);

		// Key k is returned when rand lies in [GetCondition(k-1), GetCondition(k)); with weights
		// 10, 20 and so on, rand 0 to 9 gives 1 and 10 to 29 gives 2. A zero-weight key has an
		// empty range and is never drawn.
		if (rand >= 0 && rand < GetCondition(1))
		{
			return 1;
		}
		else if (rand >= GetCondition(1) && rand < GetCondition(2))
		{
			return 2;
		}
		else if (rand >= GetCondition(2) && rand < GetCondition(3))
		{
			return 3;
		}
		else if (rand >= GetCondition(3) && rand < GetCondition(4))
		{
			return 4;
		}
		else if (rand >= GetCondition(4) && rand < GetCondition(5))
		{
			return 5;
		}
		else if (rand >= GetCondition(5) && rand < GetCondition(6))
		{
			return 6;
		}
		else if (rand >= GetCondition(6) && rand < GetCondition(7))
		{
			return 7;
		}
		else if (rand >= GetCondition(7) && rand < GetCondition(8))
		{
			return 8;
		}
		else if (rand >= GetCondition(8) && rand < GetCondition(9))
		{
			return 9;
		}
		else if (rand >= GetCondition(9) && rand < GetCondition(10))
		{
			return 10;
		}
		else if (rand >= GetCondition(10) && rand < GetCondition(11))
		{
			return 11;
		}
		else
		{
			return 12;
		}
	}

	private int Total()
	{
		total = 0;
		foreach (var pair in GameData.GetInstance().LuckyData)
		{
			// Sums every entry; GetCondition reads keys 1 to Count, so the two agree when the keys
			// run from 1 without gaps.
			total += pair.Value.rewardWeight;
		}
		return total;
	}

	private int GetCondition(int index)
	{
		int sum = 0;
		int count = GameData.GetInstance().LuckyData.Count;
		// For index 3 this adds the weights of keys 1, 2 and 3; an index at or past Count gives
		// the full sum.
		for (int i = 0; i < count; i++)
		{
			if (i + 1 <= index)
			{
				sum += GameData.GetInstance().LuckyData[i + 1].rewardWeight;
			}
		}
		return sum;
	}
}
