using UnityEngine;

/// <summary>
/// The coin packs (its CoinCells buy them), opened when coins run short.
/// </summary>
public class BuyCoinPanel : MonoBehaviour, LayerOderInterface
{
    void Start()
    {
        LayerOderManager.GetInstance().Push(this);
    }

    void OnDestroy()
    {
        LayerOderManager.GetInstance().Remove(this);
    }

    public void OnBack()
    {
        OnClickClose();
    }

    public void OnClickClose()
    {
        Destroy(gameObject);
    }
}
