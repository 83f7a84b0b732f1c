/*
 * Turns the Escape or Menu key into a Msg_KeyBack broadcast, at most once per 0.5 s of unscaled
 * time. After 10 s elapsed is pulled back to 0.5, so it stays small.
 */
using UnityEngine;
public class KeyListener : BaseAllSceneSingleton<KeyListener> {
    private float elapsed=0;
    // Use this for initialization
    void Start () {
	
	}

    // Update is called once per frame
    void Update()
    {
        elapsed += Time.unscaledDeltaTime;
        if (elapsed >=0.5f)
        {
            if (Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.Menu))
            {
                elapsed = 0;
                BaseAllSceneSingleton<MSGCenter>.GetInstance().RunListener("Msg_KeyBack",null);
            }
        }
        if (elapsed >= 10f)
        {
            elapsed = 0.5f;
        }
    }
}
