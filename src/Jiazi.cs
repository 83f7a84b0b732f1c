/*
 * Lays out a rack of boxes at the target distance in a random arrangement and shows a short-lived
 * effect where a box is hit. At Start the nine grid slots are shuffled, and the first boxs.Count
 * slots go to the boxes in order. Msg_ShowBoxEff moves the effect to the given point.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class Jiazi : MonoBehaviour {
    /// <summary>
    /// Three rows of three local positions, 1 apart in x and 0.84 apart in z. boxs must hold at
    /// most nine entries, one per slot.
    /// </summary>
    private List<Vector3> pos = new List<Vector3> {
        new Vector3(-1f,0f,2.1f),
        new Vector3(0f,0f,2.1f),
        new Vector3(1f,0f,2.1f),
        new Vector3(-1f,0f,1.26f),
        new Vector3(0f,0f,1.26f),
        new Vector3(1f,0f,1.26f),
        new Vector3(-1f,0f,0.42f),
        new Vector3(0f,0f,0.42f),
        new Vector3(1f,0f,0.42f),
    };

    public List<Transform> boxs = new List<Transform>();
    public Transform boxeff;
    public EllipsoidParticleEmitter emit;
    public void Awake()
    {
        BaseAllSceneSingleton<MSGCenter>.GetInstance().Register("Msg_ShowBoxEff", OnShowBox);
    }
    public void OnDestroy()
    {
        BaseAllSceneSingleton<MSGCenter>.GetInstance().Remove("Msg_ShowBoxEff", OnShowBox);
    }
    // Use this for initialization
    void Start () {
        Reshuffle(pos);
        int boxcount = boxs.Count;
	    for(int i=0;i<boxcount;i++){
            boxs[i].localPosition = pos[i];            
        }
        float z = GameConfig.config.TargetDistance;
        transform.position = new Vector3(0,0,z);
	}
	
	// Update is called once per frame
	void Update () {
	
	}
    /// <summary>
    /// In-place shuffle. Step i swaps a random element from the unshuffled front part [0, Count -
    /// i) into position Count - 1 - i, so each slot is settled once. A new System.Random is created
    /// on every call.
    /// </summary>
    public void Reshuffle<T>(List<T> listtemp)
    {
        System.Random random = new System.Random();
        for (int i = 0; i < listtemp.Count; i++)
        {
            int index = random.Next(0, listtemp.Count - i);
            T temp = listtemp[index];
            listtemp[index] = listtemp[listtemp.Count - 1 - i];
            listtemp[listtemp.Count - 1 - i] = temp;
        }
    }
    public void OnShowBox(object data)
    {
        Vector3 pos = (Vector3)data;
        boxeff.gameObject.SetActive(true);
        boxeff.position = pos;
        StartCoroutine(DelayHideEff());
    }
    public IEnumerator DelayHideEff()
    {
        // Uses a real-time wait, so the effect hides after 0.8 s even when timeScale has changed.
        yield return new WaitForSecondsRealtime(0.8f);
        boxeff.gameObject.SetActive(false);
    }
}
