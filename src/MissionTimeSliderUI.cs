/*
 * Shows a countdown bar and a "description - Ns" label for an objective time limit, switched on
 * and off by static events. Setting a limit back-dates the start time so the bar resumes from the
 * remaining time. Update then redraws both while active, and the display hides itself once time
 * runs out or a hide event arrives.
 */
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class MissionTimeSliderUI : MonoBehaviour
{
    public Text ObjectiveDescriptionText;

    public Image TimeSlider;

    private Image sliderBack;

    private float timeLimit;

    private string objectiveDescription;

    private float startTime;

    private bool active;

    private StringBuilder objectiveStringBuilder;

    private void OnEnable()
    {
        EventManager.OnSetObjectiveTimeLimit += SetObjectiveTimeLimit;
        EventManager.OnHideObjectiveTimeLimit += OnHideObjectiveTimeLimit;
    }

    private void OnDisable()
    {
        EventManager.OnSetObjectiveTimeLimit -= SetObjectiveTimeLimit;
        EventManager.OnHideObjectiveTimeLimit -= OnHideObjectiveTimeLimit;
    }

    /// <summary>
    /// Needs an Image on this object as the bar background; everything starts hidden until a limit
    /// is set.
    /// </summary>
    private void Awake()
    {
        sliderBack = GetComponent<Image>();
        SetActive(false);
    }

    private void Update()
    {
        if (!active)
        {
            return;
        }
        if (TimeSlider != null)
        {
            float remainingTime = timeLimit - (Time.time - startTime);
            TimeSlider.fillAmount = Mathf.Clamp01(remainingTime / timeLimit);
            objectiveStringBuilder = new StringBuilder(objectiveDescription, 30);
            objectiveStringBuilder.Append(" - ");
            objectiveStringBuilder.Append((int)remainingTime);
            objectiveStringBuilder.Append("s");
            ObjectiveDescriptionText.text = objectiveStringBuilder.ToString();
            if (remainingTime <= 0f)
            {
                SetActive(false);
            }
        }
    }

    private void SetObjectiveTimeLimit(float _timeLimit, float _remainingTime, string _objectiveDescription)
    {
        timeLimit = _timeLimit;
        objectiveDescription = _objectiveDescription;
        // Back-dating example: limit 60 and remaining 45 at Time.time 100 give startTime 85, so
        // Update computes 45 s left and a fill of 0.75.
        startTime = Time.time - (_timeLimit - _remainingTime);
        SetActive(true);
    }

    private void OnHideObjectiveTimeLimit()
    {
        SetActive(false);
    }

    private void SetActive(bool value)
    {
        active = value;
        TimeSlider.enabled = value;
        ObjectiveDescriptionText.enabled = value;
        sliderBack.enabled = value;
    }
}
