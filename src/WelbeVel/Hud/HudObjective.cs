/*
 * Places screen-space markers for world objects that carry an ObjectiveIcon. Each icon joins
 * through RegisterIcon, which moves its UI image under this transform. Every LateUpdate the icons
 * are sorted farthest-first from the main camera, and SetObjective places each one. A target in
 * front of the camera is projected and clamped to the screen margins, and it gets an edge arrow
 * when it falls off-screen. A target behind the camera is mirrored through the camera's forward
 * axis and then pushed to the screen border.
 */
#region -------------- STANDARD NAMESPACES --------------
#endregion

#region -------------- PROJECTS NAMESPACES --------------
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
#endregion

namespace WelbeVel.Hud
{
    public class HudObjective : MonoBehaviour
    {
        /// <summary>
        /// Screen margin in pixels. SetObjective multiplies it by the CanvasScaler's local x scale,
        /// so Offset (40,40) at scale 0.5 keeps icons 20 pixels inside each edge.
        /// </summary>
        public Vector2 Offset;
        /// <summary>
        /// Only the viewport projection uses this camera; sorting, distances and the in-front test
        /// read Camera.main.
        /// </summary>
        public Camera Camera;

        protected static HudObjective _instance;
        /// <summary>
        /// Found among the parents in Awake and read every frame by SetObjective, so this component
        /// must sit under a CanvasScaler.
        /// </summary>
        protected CanvasScaler _canvasScaler;
        protected List<ObjectiveIcon> _objectiveIcons = new List<ObjectiveIcon>();

        /// <summary>
        /// World distance is multiplied by this before display: 12.4 units at scale 1 shows as "12
        /// M".
        /// </summary>
        public float UnitScale = 1f;
        public string UnitType = "M";

        /// <summary>
        /// Current instance in the scene
        /// </summary>
        public static HudObjective Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType<HudObjective>();
                }

                return _instance;
            }
        }

        protected virtual void Awake()
        {
            // The first HudObjective to wake keeps the slot; later ones do not replace it.
            if (_instance == null)
            {
                _instance = this;
            }

            if (Camera == null)
            {
                Camera = UnityEngine.Camera.main;
            }

            _canvasScaler = GetComponentInParent<UnityEngine.UI.CanvasScaler>();
        }

        protected virtual void LateUpdate()
        {
            // Sorting and placement both read the main camera, so the whole frame is skipped
            // without one.
            if (UnityEngine.Camera.main == null)
            {
                return;
            }

            // Squared distance orders the same as distance. Icons at 100 and 10 units get indices
            // 0 and 1.
            _objectiveIcons = _objectiveIcons.OrderByDescending(icon =>
                                (UnityEngine.Camera.main.transform.position - icon.transform.position).sqrMagnitude).ToList();

            for (int i = 0; i < _objectiveIcons.Count; i++)
            {
                var icon = _objectiveIcons[i];

                // Destroyed icons compare equal to null and are skipped but stay in the list.
                if (icon == null)
                {
                    continue;
                }

                // The farthest icon gets the lowest sibling index, so nearer icons draw later, on
                // top.
                icon.UIIcon.transform.SetSiblingIndex(i);
                SetObjective(icon);
            }
        }

        public void RegisterIcon(ObjectiveIcon objectiveIcon)
        {
            // Start and OnEnable both register, so a repeat call is ignored.
            if (_objectiveIcons.Contains(objectiveIcon))
            {
                return;
            }

            if (objectiveIcon.UIIcon != null)
            {
                // Parenting under the HUD puts the image in canvas space. Position is set again
                // every frame by SetObjective.
                objectiveIcon.UIIcon.transform.parent = transform;
                objectiveIcon.UIIcon.transform.position = Vector3.zero;
                objectiveIcon.UIIcon.transform.localScale = Vector3.one;
                objectiveIcon.UIIcon.transform.localRotation = Quaternion.identity;
                objectiveIcon.UIIcon.gameObject.SetActive(true);

                _objectiveIcons.Add(objectiveIcon);
            }
            else
            {
                Debug.LogWarning("UIIcon is NULL");
            }
        }

        /// <summary>
        /// The image is only hidden and stays parented here.
        /// </summary>
        public void RemoveIcon(ObjectiveIcon objectiveIcon)
        {
            objectiveIcon.UIIcon.gameObject.SetActive(false);
            _objectiveIcons.Remove(objectiveIcon);
        }

        protected void SetObjective(ObjectiveIcon icon)
        {
            Vector2 offset = (Offset) * _canvasScaler.transform.localScale.x;

            // A positive dot product with the camera's forward means the target is in front of the
            // camera plane.
            float singDir = Vector3.Dot(icon.transform.position - UnityEngine.Camera.main.transform.position,
                UnityEngine.Camera.main.transform.forward);

            if (singDir > 0)
            {
                // True means the projection was clamped, so the target is off-screen and the arrow
                // points to the nearest edge.
                if (ClampWorldToViewportScreen(icon.transform.position, offset + icon.ScreenOffset *_canvasScaler.transform.localScale.x, out Vector3 clampedPoint))
                {
                    icon.SetArrowActive(true);
                    Alignment alignment = GetPointAlignment(GetCenterRotation(clampedPoint));
                    icon.SetTextAlignment(alignment);
                    icon.SetArrowRotation(GetCornerRotation(alignment));
                }
                else
                {
                    // Fully on screen: no arrow. Bottem activates the text above the icon.
                    icon.SetArrowActive(false);
                    icon.SetTextAlignment(Alignment.Bottem);
                }

                icon.SetUnit(UnitType, Vector3.Distance(UnityEngine.Camera.main.transform.position, icon.transform.position) * UnitScale);
                icon.UIIcon.transform.position = clampedPoint;
            }
            else
            {
                // Calc pos and dir of the reflecten icon pos
                float distance = Vector3.Distance(icon.transform.position, UnityEngine.Camera.main.transform.position);
                // Vector3.Reflect flips only the component along the camera's forward. Because
                // that component is not positive here, a target behind-left becomes a point
                // ahead-left.
                Vector3 dirToIcon = Vector3.Normalize(icon.transform.position - UnityEngine.Camera.main.transform.position);
                Vector3 reflectedPos = Vector3.Reflect(dirToIcon, UnityEngine.Camera.main.transform.forward);

                ClampWorldToViewportScreen(UnityEngine.Camera.main.transform.position + reflectedPos * distance, offset + icon.ScreenOffset *_canvasScaler.transform.localScale.x, out Vector3 screenPoint);
                // This is the angle from the mirrored point to the screen centre. The next step
                // moves the icon along that line to the border, so a target behind the camera
                // always sits on an edge.
                float rotaion = GetCenterRotation(screenPoint);

                screenPoint = FindClosedPointInCorner(rotaion, offset + icon.ScreenOffset *_canvasScaler.transform.localScale.x);

                // Alignment is taken from the final border point, not the mirrored one.
                Alignment alignment = GetPointAlignment(GetCenterRotation(screenPoint));
                icon.SetArrowActive(true);
                icon.UIIcon.transform.position = screenPoint;
                icon.SetArrowRotation(GetCornerRotation(alignment));
                icon.SetTextAlignment(alignment);
                icon.SetUnit(UnitType, Vector3.Distance(UnityEngine.Camera.main.transform.position, icon.transform.position) * UnitScale);
            }
        }

        /// <summary>
        /// Viewport x and y are clamped to 0..1, scaled to pixels, then clamped to the margin. With
        /// x 1.3 on a 1920-wide screen and offset 20: 1 becomes 1920, then 1900, and the method
        /// returns true. A point inside the viewport but within the margin is moved yet returns
        /// false. z copies the world z.
        /// </summary>
        protected bool ClampWorldToViewportScreen(Vector3 pos, Vector2 screenOffset, out Vector3 screenPoint)
        {
            screenPoint = Vector3.zero;
            Vector3 screenpos = Camera.WorldToViewportPoint(pos);

            bool isOutOfX = Clamp(screenpos.x, out screenpos.x, 0, 1);
            bool isOutOfY = Clamp(screenpos.y, out screenpos.y, 0, 1);

            screenPoint.x = Mathf.Clamp(screenpos.x * Screen.width, screenOffset.x, Screen.width - screenOffset.x);
            screenPoint.y = Mathf.Clamp(screenpos.y * Screen.height, screenOffset.y, Screen.height - screenOffset.y);
            screenPoint.z = pos.z;

            return isOutOfX || isOutOfY;
        }

        /// <summary>
        /// Returns the angle in degrees of the vector from ScreenPos to the screen centre. A point
        /// at the left edge gives 0, the right edge 180, the top -90 and the bottom 90. Integer
        /// halving rounds the centre down on odd sizes.
        /// </summary>
        protected float GetCenterRotation(Vector2 ScreenPos)
        {
            Vector2 ScreenCenter = new Vector2();
            ScreenCenter.x = Screen.width/2;
            ScreenCenter.y = Screen.height/2;
            return (Mathf.Atan2(ScreenCenter.y - ScreenPos.y, ScreenCenter.x - ScreenPos.x)) * Mathf.Rad2Deg;
        }

        /// <summary>
        /// Gives the arrow's z rotation for each edge; ObjectiveIcon adds its AngleOffset on top.
        /// </summary>
        protected float GetCornerRotation(Alignment alignment)
        {
            switch (alignment)
            {
                case Alignment.Left:
                    return -90.0f;
                case Alignment.Right:
                    return 90.0f;
                case Alignment.Top:
                    return 180.0f;
                case Alignment.Bottem:
                    return 0.0f;
                default:
                    return 0.0f;
            }
        }

        /// <summary>
        /// CornerAngle marks the diagonals. For 1920x1080 it is about 60.6+90 = 150.6, and
        /// 180-150.6 is 29.4. Angles in (29.4, 150.6) map to Bottem and (-150.6, -29.4) to Top.
        /// Angles with absolute value below 29.4 map to Left and above 150.6 to Right. An angle
        /// exactly on a boundary returns None.
        /// </summary>
        protected Alignment GetPointAlignment(float rotation)
        {
            Vector2 ScreenCenter = new Vector2();
            ScreenCenter.x = Screen.width/2;
            ScreenCenter.y = Screen.height/2;

            float CornerAngle = Mathf.Atan2(Screen.width, Screen.height) * Mathf.Rad2Deg + 90.0f;
            if (rotation < CornerAngle && rotation > 180.0f - CornerAngle)
            {
                return Alignment.Bottem;
            }

            if (rotation > -CornerAngle  && rotation < -(180.0f - CornerAngle))
            {
                return Alignment.Top;
            }

            if (Mathf.Abs(rotation) < 180.0f - CornerAngle)
            {
                return Alignment.Left;
            }

            if (Mathf.Abs(rotation) > CornerAngle)
            {
                return Alignment.Right;
            }

            return Alignment.None;
        }

        /// <summary>
        /// Casts from the centre along the angle to the edge that GetPointAlignment picks. For Left
        /// on 1920x1080 with angle -10: 960*tan(10°) ≈ 169, so the point is (0, 709). With None the
        /// point stays (0,0) before the margin clamp.
        /// </summary>
        private Vector2 FindClosedPointInCorner(float rotation, Vector2 screenOffset)
        {
            Vector2 ScreenCenter = new Vector2();
            ScreenCenter.x = Screen.width/2;
            ScreenCenter.y = Screen.height/2;

            Alignment alignment = GetPointAlignment(rotation);
            Vector2 screenPoint = Vector2.zero;

            switch (alignment)
            {
                case Alignment.Left:
                    screenPoint.y = ScreenCenter.x * Mathf.Tan(-rotation * Mathf.Deg2Rad);
                    screenPoint.y = Mathf.Clamp(ScreenCenter.y + screenPoint.y, 0.0f, Screen.height);
                    screenPoint.x = 0;
                    break;

                case Alignment.Right:
                    screenPoint.y = ScreenCenter.x * Mathf.Tan(rotation * Mathf.Deg2Rad);
                    screenPoint.y = Mathf.Clamp(ScreenCenter.y + screenPoint.y, 0.0f, Screen.height);
                    screenPoint.x = Screen.width;

                    break;

                case Alignment.Top:
                    screenPoint.x = ScreenCenter.y * Mathf.Tan((-rotation + 90) * Mathf.Deg2Rad);
                    screenPoint.x = Mathf.Clamp(ScreenCenter.x + screenPoint.x, 0.0f, Screen.width);
                    screenPoint.y = Screen.height;
                    break;

                case Alignment.Bottem:
                    screenPoint.x = ScreenCenter.y * Mathf.Tan((rotation + 90) * Mathf.Deg2Rad);
                    screenPoint.x = Mathf.Clamp(ScreenCenter.x + screenPoint.x, 0.0f, Screen.width);
                    screenPoint.y = 0;
                    break;

                default:
                    break;
            }

            // Keeps the border point inside the same margin used for on-screen icons.
            screenPoint.x = Mathf.Clamp(screenPoint.x, screenOffset.x, Screen.width - screenOffset.x);
            screenPoint.y = Mathf.Clamp(screenPoint.y, screenOffset.y, Screen.height - screenOffset.y);

            return screenPoint;
        }

        /// <summary>
        /// Writes the clamped value and reports whether clamping happened. The bounds are
        /// inclusive, so a value equal to min returns false.
        /// </summary>
        public static bool Clamp(float value, out float clampValue, float min, float max)
        {
            clampValue = value;

            if (value < min)
            {
                clampValue = min;
                return true;
            }
            else if (value > max)
            {
                clampValue = max;
                return true;
            }

            return false;
        }
    }
}
