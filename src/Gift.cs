/*
 * A target box that listens for the Msg_GiftBoxRefresh broadcast for as long as it exists.
 * ShowBoom marks it dead and hides it, and a refresh turns its renderer back on, clears isDie and
 * shows it again.
 */
using UnityEngine;
using System.Collections.Generic;

public class Gift : MonoBehaviour {
    public int score;
    public bool isDie;
    private MeshRenderer mesh;
    public void Awake()
    {
        BaseAllSceneSingleton<MSGCenter>.GetInstance().Register("Msg_GiftBoxRefresh", OnRefreshBox);
    }
    public void OnDestroy()
    {
        BaseAllSceneSingleton<MSGCenter>.GetInstance().Remove("Msg_GiftBoxRefresh", OnRefreshBox);
    }
    public void OnRefreshBox(object data)
    {
        mesh.enabled = true;
        isDie = false;
        this.gameObject.SetActive(true);
    }
    // Use this for initialization
    void Start () {
        mesh = this.GetComponent<MeshRenderer>();
	}
	
	// Update is called once per frame
	void Update () {
	}

    public void ShowBoom()
    {
        isDie = true;
        this.gameObject.SetActive(false);
    }
}
