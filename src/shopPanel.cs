/*
 * Runs the shop window. It has two layers, coin and equipment; the equipment layer has four tabs
 * (bow, arrow, sight, hero), each with its own panel and camera view. Callers may set LayerIndex
 * and TabIndex before Start, which turns on the matching toggles; their listeners then call
 * InitLayer and InitTab. Messages can also switch the tab or layer from outside. The background
 * slides in on open, and OutToAct slides it away and destroys the window. The window registers
 * with LayerOderManager on Start and removes itself on destroy.
 */
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

public class shopPanel : MonoBehaviour,LayerOderInterface
{
    
    public Toggle BowTab;
    public Toggle ArrowTab;
    public Toggle SightTab;
    public Toggle HeroTab;

    public GameObject BowPanel;
    public GameObject ArrowPanel;
    public GameObject SightPanel;
    public GameObject HeroPanel;

    public Toggle CoinTab;
    public Toggle EquiTab;
    public GameObject CoinLayer;
    public GameObject EquipLayer;

    public RectTransform bg;
    public ShopCamera shopCam;

    /// <summary>
    /// 1 means the coin layer; any other value means the equipment layer.
    /// </summary>
    int layerIndex = 1;
    /// <summary>
    /// 1 is bow, 2 is arrow, 3 is sight, and any other value is hero.
    /// </summary>
    int tabIndex = 1;

    public int LayerIndex { get => layerIndex; set => layerIndex = value; }
    public int TabIndex { get => tabIndex; set => tabIndex = value; }

    public void Awake()
    {
        BaseAllSceneSingleton<MSGCenter>.GetInstance().Register("Msg_ShopChangeTab", OnTabChange);
        BaseAllSceneSingleton<MSGCenter>.GetInstance().Register("Msg_ShopChangeLayer", OnLayerChange);

    }
    public void OnDestroy()
    {
        BaseAllSceneSingleton<MSGCenter>.GetInstance().Remove("Msg_ShopChangeTab", OnTabChange);
        BaseAllSceneSingleton<MSGCenter>.GetInstance().Remove("Msg_ShopChangeLayer", OnLayerChange);
        LayerOderManager.GetInstance().Remove(this);
    }
    void Start()
    {
        // Listeners are added before the toggles are set below, so setting them runs the handlers.
        CoinTab.onValueChanged.AddListener(OnCoinLayerChange);
        BowTab.onValueChanged.AddListener(OnBowTabChange);
        ArrowTab.onValueChanged.AddListener(OnArrowTabChange);
        SightTab.onValueChanged.AddListener(OnSightTabChange);
        HeroTab.onValueChanged.AddListener(OnHeroTabChange);

        if (layerIndex == 1)
        {
            CoinTab.isOn = true;
            EquiTab.isOn = false;
        }
        else
        {
            EquiTab.isOn = true;
            CoinTab.isOn = false;
        }

        if (tabIndex == 1)
        {
            BowTab.isOn = true;
        }
        else if (tabIndex == 2)
        {
            ArrowTab.isOn = true;
        }else if (tabIndex == 3)
        {
            SightTab.isOn = true;
        }
        else
        {
            HeroTab.isOn = true;
        }
        // Called directly because setting isOn to its current value raises no event, and InitLayer
        // must still run once.
        OnCoinLayerChange(CoinTab.isOn);


        // Moves the background 1700 up so that IntoAct can slide it down to y 100.
        bg.anchoredPosition += new Vector2(0, 1700);
        StartCoroutine(IntoAct());
        LayerOderManager.GetInstance().Push(this);

    }

    void InitLayer()
    {
        if (layerIndex == 1)
        {
            CoinLayer.SetActive(true);
            EquipLayer.SetActive(false);
        }
        else
        {
            CoinLayer.SetActive(false);
            EquipLayer.SetActive(true);
            // The tab panels are only set up when the equipment layer is shown.
            InitTab();
        }
    }

    void InitTab()
    {
        // Turns on exactly one tab panel, calls its Init, and moves the camera to match; for
        // example, tabIndex 3 shows SightPanel and calls ChangeToSight.
        if (tabIndex == 1)
        {
            BowPanel.SetActive(true);
            ArrowPanel.SetActive(false);
            SightPanel.SetActive(false);
            HeroPanel.SetActive(false);
            BowPanel.GetComponent<BowPanel>().Init();
            shopCam.ChangeToBow();
        }
        else if (tabIndex == 2)
        {
            BowPanel.SetActive(false);
            ArrowPanel.SetActive(true);
            SightPanel.SetActive(false);
            HeroPanel.SetActive(false);
            ArrowPanel.GetComponent<ArrowPanel>().Init();
            shopCam.ChangeToArrow();
        }
        else if (tabIndex == 3)
        {
            BowPanel.SetActive(false);
            ArrowPanel.SetActive(false);
            SightPanel.SetActive(true);
            HeroPanel.SetActive(false);
            SightPanel.GetComponent<SightPanel>().Init();
            shopCam.ChangeToSight();
        }
        else
        {
            BowPanel.SetActive(false);
            ArrowPanel.SetActive(false);
            SightPanel.SetActive(false);
            HeroPanel.SetActive(true);
            HeroPanel.GetComponent<HeroPanel>().Init();
            shopCam.ChangeToHero();

        }

    }

    public void OnLayerChange(object data)
    {
        // data must be a boxed int, or the cast throws; 1 turns on the coin toggle and any other
        // value turns on the equipment toggle.
        int index =(int) data;
        if(index ==1)
        {
            CoinTab.isOn = true;
        }else
        {
            EquiTab.isOn = true;
        }

    }

    public void OnTabChange(object data)
    {
        // Sets the index and runs InitTab directly, whether or not the toggle's listener also
        // fires.
        tabIndex =(int) data;
        // The tab's toggle goes on too, so the one left is free to be tapped again.
        (tabIndex == 1 ? BowTab : tabIndex == 2 ? ArrowTab : tabIndex == 3 ? SightTab : HeroTab).isOn = true;
        InitTab();
    }

    #region Event
    public void OnBowTabChange(bool isOn)
    {
        // Only the toggle turning on acts; the event from the toggle turning off is ignored.
        if (isOn)
        {
            tabIndex = 1;
            InitTab();
        }
    }

    public void OnArrowTabChange(bool isOn)
    {

        if (isOn)
        {
            tabIndex = 2;
            InitTab();
        }
    }

    public void OnSightTabChange(bool isOn)
    {
        if (isOn)
        {
            tabIndex = 3;
            InitTab();
        }
    }

    public void OnHeroTabChange(bool isOn)
    {
        if (isOn)
        {
            tabIndex = 4;
            InitTab();
        }

    }

	public void OnCoinLayerChange(bool isOn)
	{
		// CoinTab's listener drives both layers: off means the equipment layer.
		if (isOn) {
			layerIndex = 1;
		} else {
			layerIndex = 2;
		}
		InitLayer ();
	}

    public void OnClickBack()
    {
        OutToAct();
    }

    public void OnBack()
    {
        // Back is ignored while the window's CanvasGroup is not interactable.
        if (GetComponent<CanvasGroup>().interactable)
        {
            OnClickBack();
        }
    }

    #endregion

    public IEnumerator IntoAct()
    {
        // Waits 0.3 seconds, then slides the background from its raised spot to y 100 with an
        // overshoot.
        yield return new WaitForSeconds(0.3f);
        bg.DOAnchorPos(new Vector2(0, 100), 0.3f).SetEase(Ease.OutBack);
    }

    public void OutToAct()
    {
        // Slides the background up to y 1800 and destroys the window once the sequence ends.
        Sequence seq = DOTween.Sequence();
        seq.Append(bg.DOAnchorPos(new Vector2(0, 1800), 0.3f).SetEase(Ease.OutSine));
        seq.Append(bg.DOAnchorPos(new Vector2(0, 1800), 0.3f).SetEase(Ease.OutSine));
        seq.AppendCallback(() =>
        {
            Destroy(this.gameObject);
        });
        seq.SetAutoKill(true);
        seq.Play();
    }

    public void OnClickCoin()
    {
        // Goes through OnLayerChange, so the coin toggle and its listener switch the layer.
        OnLayerChange(1);
    }

}
