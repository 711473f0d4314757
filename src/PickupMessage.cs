/*
 * Shows a floating "+amount item" label, with a localized item name, for each pickup event. The
 * label slides up for three seconds and is then hidden. OnEnable caches the label's start height
 * and rise distance. TweenReset kills any running tween and snaps the label back, so a new pickup
 * restarts the animation instead of stacking.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using I2.Loc;

public class PickupMessage : MonoBehaviour
{
    public Text Message;
    RectTransform rect;

    Tween moveTween;
    float tweenHeight;
    float startY;

    void OnEnable()
    {
        EventManager.OnPickup += EventManager_OnPickup;
        rect = Message.GetComponent<RectTransform>();
        startY = rect.localPosition.y;
        // Screen.height is an int, so this is integer division: a 1080-pixel screen gives 108.
        tweenHeight = Screen.height / 10;
        Message.gameObject.SetActive(false);
    }

    void OnDisable()
    {
        EventManager.OnPickup -= EventManager_OnPickup;
    }

    void EventManager_OnPickup(PickupType type, float amount)
    {
        TweenReset();

        // Types without a case below, such as Flamethrower, show their enum name.
        string item = type.ToString();

        switch(type)
        {
            case PickupType.Repair:
                item = ScriptLocalization.Get("Special Powers/Repair Label");
                break;
            case PickupType.Gold:
                item = ScriptLocalization.Get("Daily Spins/Gold Reward");
                break;
            case PickupType.Cash:
                item = ScriptLocalization.Get("Daily Spins/Cash Reward");
                break;
            case PickupType.Torpedo:
                item = ScriptLocalization.Get("Special Powers/Torpedo Label");
                break;
            case PickupType.Airstrike:
                item = ScriptLocalization.Get("Special Powers/Airstrike Label");
                break;
            default:
                break;
        }

        // For example, amount 200 with Cash gives "+200 " followed by the localized Cash reward
        // text.
        Message.text = "+" + amount + " " + item;
        Message.gameObject.SetActive(true);

        moveTween = rect.DOLocalMoveY(startY + tweenHeight, 3f).OnComplete(()=>TweenReset());
    }

    void TweenReset()
    {
        if (moveTween != null)
        {
            moveTween.Kill();
        }

        Message.gameObject.SetActive(false);
        rect.localPosition = new Vector3(rect.localPosition.x, startY, 0);
    }
}
