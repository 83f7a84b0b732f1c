/*
 * Shows a rewarded bow, arrow or sight for about three seconds: its name, one stat, a 3D model and
 * a remaining-time line updated each frame. The creator sets EquipType and EquipId right after
 * Instantiate, before Start runs, and they pick every branch: 2 is a bow, 3 an arrow, any other
 * value a sight. Init builds the view, IntoAct fades it in and holds it, and OutoAct fades it out
 * and destroys the panel.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.Rendering;

public class ShowEquipPanel : MonoBehaviour, LayerOderInterface
{
	public int EquipType { get; set; }

	public int EquipId { get; set; }

	public CanvasGroup canvas;

	public ShopCamera cam;

	public Transform Rotate;

	public Transform Root;

	public Text name;

	public Text desc;

	public Text remainTime;

	// Use this for initialization
	void Start()
	{
		LayerOderManager.GetInstance().Push(this);
		Init();
		IntoAct();
	}

	void OnDestroy()
	{
		LayerOderManager.GetInstance().Remove(this);
	}

	// Update is called once per frame
	void Update()
	{
		if (EquipType == 2)
		{
			// The float time is truncated to whole units before formatting.
			int time = (int)UserData.GetInstance().GetBowData(EquipId).lastTime;
			// Positive times are formatted as a clock, zero shows an empty clock, and a negative
			// time shows Forever.
			if (time > 0)
			{
				remainTime.text = GameUtil.ConvertToTimeStr(time);
			}
			else if (time == 0)
			{
				remainTime.text = "00:00:00";
			}
			else
			{
				remainTime.text = "Forever";
			}
		}
		else if (EquipType == 3)
		{
			int time = (int)UserData.GetInstance().GetArrowData(EquipId).lastTime;
			if (time > 0)
			{
				remainTime.text = GameUtil.ConvertToTimeStr(time);
			}
			else if (time == 0)
			{
				remainTime.text = "00:00:00";
			}
			else
			{
				remainTime.text = "Forever";
			}
		}
		else
		{
			int time = (int)UserData.GetInstance().GetSightData(EquipId).lastTime;
			if (time > 0)
			{
				remainTime.text = GameUtil.ConvertToTimeStr(time);
			}
			else if (time == 0)
			{
				remainTime.text = "00:00:00";
			}
			else
			{
				remainTime.text = "Forever";
			}
		}
	}

	/// <summary>
	/// Empty, so the back key leaves the panel to its own timer.
	/// </summary>
	public void OnBack()
	{
	}

	private void Init()
	{
		// Starts hidden so nothing shows before the fade in.
		canvas.alpha = 0;
		string path = string.Empty;
		GameObject obj = null;
		if (EquipType == 2)
		{
			name.text = GameData.GetInstance().bowData[EquipId].Name;
			desc.text = "Range: " + GameData.GetInstance().bowData[EquipId].Power;
			remainTime.text = string.Empty;
			path = "prefab/bow/gong_" + EquipId;
			obj = Instantiate(LoadingManager.GetInstance().GetObject(path)) as GameObject;
			// The bow goes under Rotate with its local pose reset; the arrow and sight keep their
			// world pose under Root and get ArrowAround.
			obj.transform.SetParent(Rotate, true);
			obj.transform.localEulerAngles = Vector3.zero;
			obj.transform.localPosition = new Vector3(0, 0, 0.4f);
			obj.transform.localScale = Vector3.one;
			cam.ChangeToBow();
		}
		else if (EquipType == 3)
		{
			name.text = GameData.GetInstance().arrowData[EquipId].Name;
			// P1 shows a fraction as a percent with one decimal: 0.125 becomes 12.5 percent.
			desc.text = "Defend: " + string.Format("{0:P1}", GameData.GetInstance().arrowData[EquipId].Defend);
			remainTime.text = string.Empty;
			path = "prefab/arrow/jian_" + EquipId;
			obj = Instantiate(LoadingManager.GetInstance().GetObject(path)) as GameObject;
			obj.layer = LayerMask.NameToLayer("shop");
			obj.AddComponent<ArrowAround>();
			obj.transform.SetParent(Root, true);
			cam.ChangeToArrow();
		}
		else
		{
			name.text = GameData.GetInstance().miaozhunqiData[EquipId].Name;
			desc.text = "Zoom: " + GameData.GetInstance().miaozhunqiData[EquipId].zoom;
			remainTime.text = string.Empty;
			path = "prefab/miaozhun/maozhun_" + EquipId;
			obj = Instantiate(LoadingManager.GetInstance().GetObject(path)) as GameObject;
			obj.AddComponent<ArrowAround>();
			obj.transform.SetParent(Root, true);
			cam.ChangeToSight();
		}
	}

	public void IntoAct()
	{
		Sequence seq = DOTween.Sequence();
		seq.Append(canvas.DOFade(1, 0.5f).SetEase(Ease.Linear));
		// Fade in 0.5 seconds, hold 2, then OutoAct fades out over 0.5 more: three seconds in all.
		seq.AppendInterval(2);
		seq.AppendCallback(delegate ()
		{
			OutoAct();
		});
		seq.SetAutoKill(true);
		seq.Play();
	}

	public void OutoAct()
	{
		Sequence seq = DOTween.Sequence();
		seq.Append(canvas.DOFade(0, 0.5f).SetEase(Ease.Linear));
		seq.AppendCallback(delegate ()
		{
			Destroy(this.gameObject);
		});
		seq.SetAutoKill(true);
		seq.Play();
	}
}
