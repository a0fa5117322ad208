/*
 * Event part holding an event's icon anchor and notification asset; GetIconPrefab hands out the
 * icon component only while the owning event is available.
 */
using UnityEngine;

public class IconPart : EventPart
{
    [Header("Icon")]
    [SerializeField]
    private UISpecialEventIconAnchor _anchor;
    [SerializeField]
    private AssetBundleGameObject _notification;

    public override void OnInit() 
    {
        
    }

    public override void UpdateEvent()
    {
        base.UpdateEvent();
    }

    public UISpecialEventIconAnchor GetAnchor()
    {
        return _anchor;
    }

    public UISpecialEventIcon GetIconPrefab()
    {
        // EventItem must already be set by Init, otherwise this dereferences null.
        if (!EventItem.IsAvailable())
            return null;

        GameObject eventIcon = _notification.GetSource();

        if (eventIcon != null)
        {
            return eventIcon.GetComponent<UISpecialEventIcon>();
        }

        // Also null when the source has no UISpecialEventIcon component.
        return null;
    }

    public virtual void OnIconClick()
    {

    }

    public virtual string GetIconLocalizedText()
    {
        return string.Empty;
    }
}
