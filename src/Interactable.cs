/*
 * Base for UI elements that wraps the object's CanvasGroup, passing alpha through and tying
 * raycast blocking to the interactable flag; Awake is sealed, so subclasses do their setup in
 * OnAwake.
 */
using UnityEngine;
using UnityEngine.EventSystems;

[RequireComponent(typeof(CanvasGroup))]
public class Interactable : UIBehaviour
{
    public CanvasGroup canvasGroup { get; private set; }
    
    public RectTransform rectTransform { get; private set; }
    
    private bool m_interactable = false;
    /// <summary>
    /// Only blocksRaycasts follows the flag; CanvasGroup.interactable is left as it is.
    /// </summary>
    public bool interactable { get { return m_interactable; } set { m_interactable = value; canvasGroup.blocksRaycasts = m_interactable; } }
    
    public float alpha { get { return canvasGroup.alpha; } set { canvasGroup.alpha = value; } }
    
    protected sealed override void Awake()
    {
        canvasGroup = GetComponent<CanvasGroup>();

        if (canvasGroup == null)
        {
            canvasGroup = gameObject.AddComponent<CanvasGroup>();
        }

        rectTransform = GetComponent<RectTransform>();
        OnAwake();
    }
    
    protected virtual void OnAwake() { }
}
