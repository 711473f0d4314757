/*
 * Drives the special turret fire button from EventManager events. From Awake the images stay
 * hidden and untappable until the first availability event, which shows them and loads the
 * turret's icon once. Each availability event makes the button tappable and ready, and a tap fires
 * the turret and locks the button until the next availability. Duration and cooldown updates drive
 * the radial timer fill, while Update eases the button colour toward the in-range or out-of-range
 * colour only while the button is ready.
 */
using UnityEngine;
using UnityEngine.UI;
using WelbeVel;

public class SpecialTurretFireButton : MonoBehaviour
{
    public Color TurretReadyColor;
    public Color TurretOutOfRangeColor;
    public Color TurretUsedColor;
    public Color DurationColor;
    public Color CooldownColor;
    public Color CooldownColorBack;

    public Image FireButtonImage;
    public Image ButtonTimerImage;
    public Image ButtonIconImage;

    /// <summary>
    /// Set by the first availability event so that enabling the images and looking up the icon
    /// happen only once.
    /// </summary>
    bool init = false;
    bool inRange = false;
    bool fireReady = false;

    void Awake()
    {
        FireButtonImage.enabled = false;
        ButtonTimerImage.enabled = false;
        ButtonIconImage.enabled = false;

        FireButtonImage.raycastTarget = false;
        FireButtonImage.color = TurretReadyColor;
        ButtonTimerImage.color = DurationColor;
        ButtonTimerImage.fillAmount = 0;
        inRange = false;
        fireReady = false;
        init = false;
    }

    void OnEnable()
    {
        EventManager.OnUpdateSpecialTurretCooldown += OnUpdateSpecialTurretCooldown;
        EventManager.OnUpdateSpecialTurretDuration += OnUpdateSpecialTurretDuration;
        EventManager.OnSpecialTurretAvailable += OnSpecialTurretAvailable;
        EventManager.OnSpecialTurretInRange += OnSpecialTurretInRange;
    }

    void OnDisable()
    {
        EventManager.OnUpdateSpecialTurretCooldown -= OnUpdateSpecialTurretCooldown;
        EventManager.OnUpdateSpecialTurretDuration -= OnUpdateSpecialTurretDuration;
        EventManager.OnSpecialTurretAvailable -= OnSpecialTurretAvailable;
        EventManager.OnSpecialTurretInRange -= OnSpecialTurretInRange;

    }

    void Update()
    {
        if (!fireReady)
            return;

        // Lerping by deltaTime * 10 closes about a sixth of the gap per frame at 60 fps, so the
        // colour settles within a fraction of a second.
        FireButtonImage.color = Color.Lerp(FireButtonImage.color, !inRange ? TurretOutOfRangeColor : TurretReadyColor, Time.deltaTime * 10);
    }

    public void FireButtonClicked()
    {
        // With raycast target off, further taps are ignored until OnSpecialTurretAvailable turns
        // it back on.
        FireButtonImage.raycastTarget = false;
        FireButtonImage.color = TurretUsedColor;
        fireReady = false;
        EventManager.SpecialTurreFire();
    }

    void OnSpecialTurretAvailable(TurretType turretType)
    {
        if (!init)
        {
            FireButtonImage.enabled = true;
            ButtonTimerImage.enabled = true;
            ButtonIconImage.enabled = true;
            ButtonIconImage.sprite = Singleton<Database>.Instance.SpecialGuns.Find(x => x.TurretType == turretType).Sprite.Value;
            init = true;
        }

        FireButtonImage.raycastTarget = true;
        ButtonTimerImage.fillAmount = 0;
        FireButtonImage.color = TurretReadyColor;
        fireReady = true;
    }

    void OnUpdateSpecialTurretDuration(float duration)
    {
        // The duration fill shows the given fraction and drains anticlockwise.
        ButtonTimerImage.fillAmount = duration;
        ButtonTimerImage.color = DurationColor;
        ButtonTimerImage.fillClockwise = false;
    }

    void OnUpdateSpecialTurretCooldown(float cooldown)
    {
        // The cooldown fill is inverted, so a cooldown of 0.25 shows 0.75 filled, clockwise.
        ButtonTimerImage.fillAmount = 1 - cooldown;
        ButtonTimerImage.color = Color.Lerp(ButtonTimerImage.color, CooldownColor, Time.deltaTime * 10);
        FireButtonImage.color = Color.Lerp(FireButtonImage.color, CooldownColorBack, Time.deltaTime * 10);
        ButtonTimerImage.fillClockwise = true;
    }

    void OnSpecialTurretInRange(bool _inRange)
    {
        inRange = _inRange;
    }
}
