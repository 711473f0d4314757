/*
 * Marks a world object for the HUD and holds the parts of its marker: an image made from a prefab,
 * up to four side texts and an arrow. HudObjective calls SetTextAlignment before SetUnit each
 * frame, because SetUnit writes into the text that the last alignment chose. Start and OnEnable
 * register with the HUD; OnDisable and OnDestroy remove the icon, and OnDestroy also destroys the
 * image.
 */
#region -------------- STANDARD NAMESPACES --------------
using UnityEngine;
#endregion

#region -------------- PROJECTS NAMESPACES --------------
using UnityEngine.UI;
#endregion

namespace WelbeVel.Hud
{
    public class ObjectiveIcon : MonoBehaviour
    {
        /// <summary>
        /// Picks what gets hidden at close range: the whole image or only the distance text.
        /// </summary>
        public enum HideType
        {
            None,
            HideIcon,
            HideUnitText
        }

        public Image UIIconPrefab;
        /// <summary>
        /// Created on first access of UIIcon as a child of this object; registration later moves it
        /// under the HUD.
        /// </summary>
        protected Image _UIIcon;

        /// <summary>
        /// Extra margin added to the HUD's Offset and scaled the same way.
        /// </summary>
        public Vector2 ScreenOffset;
        public Text TextLeft;
        public Text TextRight;
        public Text TextTop;
        public Text TextBottem;
        public Image Arrow;
        /// <summary>
        /// Added to every edge rotation passed to SetArrowRotation.
        /// </summary>
        public float AngleOffset;
        public HideType HideIcon;
        /// <summary>
        /// Compared with the displayed distance, after UnitScale. Hiding applies when the distance
        /// is at or below this value.
        /// </summary>
        public float HideIconDistance = 20;

        /// <summary>
        /// Stays at its previous value when the alignment is None.
        /// </summary>
        protected Text _currentText;

        public Image UIIcon
        {
            get
            {
                if (_UIIcon == null)
                {
                    _UIIcon = Instantiate(UIIconPrefab, transform);
                }

                return _UIIcon;
            }
        }

        /// <summary>
        /// The alignment names the edge the icon is on, so the text on the opposite, inward side is
        /// shown. At the Left edge, TextRight is used.
        /// </summary>
        public void SetTextAlignment(Alignment textAlignment)
        {
            if (TextLeft != null)
            {
                TextLeft.gameObject.SetActive(textAlignment == Alignment.Right);
            }

            if (TextRight != null)
            {
                TextRight.gameObject.SetActive(textAlignment == Alignment.Left);
            }

            if (TextTop != null)
            {
                TextTop.gameObject.SetActive(textAlignment == Alignment.Bottem);
            }

            if (TextBottem != null)
            {
                TextBottem.gameObject.SetActive(textAlignment == Alignment.Top);
            }

            switch (textAlignment)
            {
                case Alignment.Left:
                    _currentText = TextRight;
                    break;
                case Alignment.Right:
                    _currentText = TextLeft;
                    break;
                case Alignment.Top:
                    _currentText = TextBottem;
                    break;
                case Alignment.Bottem:
                    _currentText = TextTop;
                    break;
            }
        }

        public void SetArrowRotation(float angle)
        {
            if (Arrow != null)
            {
                Arrow.transform.rotation = Quaternion.Euler(new Vector3(0, 0, angle + AngleOffset));
            }
        }

        public void SetArrowActive(bool value)
        {
            if (Arrow != null)
            {
                Arrow.gameObject.SetActive(value);
            }
        }

        public void SetUnit(string unitType, float distance)
        {
            if (_currentText != null)
            {
                // Mathf.Round sends halves to the even integer: 12.5 shows "12 M" and 13.5 shows
                // "14 M".
                _currentText.text = Mathf.Round(distance) + " " + unitType;
            }

            switch (HideIcon)
            {
                case HideType.HideIcon:
                    // Only HideIcon touches the image; HideUnitText toggles the chosen text
                    // instead.
                    UIIcon.gameObject.SetActive(distance > HideIconDistance);
                    break;

                case HideType.HideUnitText:
                    if (_currentText != null)
                    {
                        _currentText.gameObject.SetActive(distance > HideIconDistance);
                    }
                    break;
            }
        }

        protected virtual void Start()
        {
            // None matches no side, so all four texts start hidden.
            SetTextAlignment(Alignment.None);
			HudObjective.Instance.RegisterIcon(this);
        }

        protected virtual void OnEnable()
        {
            // To show just like start;
            if (UIIcon != null)
            {
                // Reading UIIcon creates the image if it does not exist yet.
                UIIcon.gameObject.SetActive (true);
            }

			if (HudObjective.Instance != null)
				HudObjective.Instance.RegisterIcon(this);
        }

        protected virtual void OnDisable()
        {
			if (HudObjective.Instance != null)
				HudObjective.Instance.RemoveIcon(this);
        }

        protected virtual void OnDestroy ()
		{
			// After registration the image lives under the HUD, not this object, so it has to be
			// destroyed here.
			if(HudObjective.Instance != null)
				HudObjective.Instance.RemoveIcon(this);

			if (UIIcon != null) {
				Destroy(UIIcon.gameObject);
			}
		}

        protected virtual void OnDrawGizmos()
        {
            Gizmos.DrawIcon(transform.position, "Icon_Objective.png", true);
        }
    }
}
