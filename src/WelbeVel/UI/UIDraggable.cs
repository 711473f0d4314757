using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;

#if UNITY_EDITOR
using UnityEditor;
#endif

namespace WelbeVel.UI
{
    public class UIDraggable : UIButton
    {
        public static int S_Clicks;
        public ScreenType ScreenType;
        public bool SnapToCursor;

        public BoxCollider2D myColl;

        [HideInInspector]
        public bool pointerDown;
        [HideInInspector]
        public bool Dragging;

        public bool useParent;
        public Camera UICamera;
        public Canvas ParentCanvas;

        protected Vector2 _startPosition;

        protected Vector3 offset = new Vector3();
        public bool UseDragControls = true;

        //************ DEFAULT BUTTON METHODS ************//

        public override void Reset()
        {
            base.Reset();
            AutoSetup();
        }

        protected override void Awake()
        {
            base.Awake();
            if (UICamera == null)
            {
                UICamera = Camera.main;
            }
            AutoSetup();
        }

        protected virtual void AutoSetup()
        {
            SetTarget();
            SetRect();
            SetColliders();
            SetImage();
        }

        protected virtual void SetTarget()
        {
            if (Target != null)
                return;

            Target = transform;
        }

        protected virtual void SetRect()
        {
            Rect = Target.transform as RectTransform;
            if (Rect == null)
                return;
        }

        protected virtual void SetColliders()
        {
            if (myColl != null)
                return;

            GameObject tempGameObject = Target.gameObject;

            myColl = tempGameObject.GetComponent<BoxCollider2D>();
            if (myColl == null)
                myColl = tempGameObject.AddComponent<BoxCollider2D>();

            RectTransform rt = Target as RectTransform;

            myColl.size = rt.sizeDelta;
            myColl.enabled = false;
        }
        protected virtual void SetImage()
        {
            if (Graphic != null)
                return;

            GameObject tempGameObject = Target.gameObject;

            Graphic = tempGameObject.GetComponent<Image>();
            if (Graphic == null)
                Graphic = tempGameObject.AddComponent<Image>();
        }
        protected virtual void OnEnable()
        {
            if (Target == null)
            {
                Target = transform;
            }
        }
        protected virtual void OnDisable()
        {
        }

        public override void OnPointerClick(PointerEventData eventData)
        {
            if (!Interactable)
                return;

            S_Clicks++;
            base.OnPointerClick(eventData);
        }
        public override void OnPointerDown(PointerEventData eventData)
        {
            if (!Interactable || Target == null)
                return;

            base.OnPointerDown(eventData);

            //Make sure there is an object to drag
            if (Target == null)
                return;

            pointerDown = true;

            switch (ScreenType)
            {
                case ScreenType.Local:
                    offset.x = eventData.position.x - Target.position.x;
                    offset.y = eventData.position.y - Target.position.y;
                    offset.z = 0;
                    break;
                case ScreenType.WorldToScreen:
                    Vector3 pos = UICamera.WorldToScreenPoint(Target.transform.position);
                    offset.x = eventData.position.x - pos.x;
                    offset.y = eventData.position.y - pos.y;
                    offset.z = -pos.z;

                    break;
            }
            StartCoroutine(SetDraggedPosition(eventData, SnapToCursor));
        }

        public override void OnPointerEnter(PointerEventData eventData)
        {
            if (!Interactable)
                return;

            base.OnPointerEnter(eventData);
        }
        public override void OnPointerExit(PointerEventData eventData)
        {
            if (!Interactable)
                return;

            base.OnPointerExit(eventData);
        }
        public override void OnPointerUp(PointerEventData eventData)
        {
            // A release ends the drag even if the button turned non-interactable meanwhile.
            pointerDown = false;
            if (!Interactable)
                return;
                
            base.OnPointerUp(eventData);
        }

        public virtual IEnumerator SetDraggedPosition(PointerEventData eventData, bool p_snapToCursor = false)
        {
            DragInitiate();

            while (pointerDown && UseDragControls)
            {
                DragUpdate(eventData);

                switch (ScreenType)
                {
                    case ScreenType.Local:
                        if (p_snapToCursor)
                            Target.position = eventData.position;

                        if (!p_snapToCursor)
                            Target.position = new Vector3(eventData.position.x - offset.x, eventData.position.y - offset.y,
                                Target.position.z);

                        break;
                    case ScreenType.WorldToScreen:

                        if (p_snapToCursor)
                            Target.position = UICamera.ScreenToWorldPoint(eventData.position);

                        if (!p_snapToCursor)
                        {
                            Vector3 pos = (Vector3)eventData.position - offset;
                            Vector3 screenPos = UICamera.ScreenToWorldPoint(pos);
                            Target.position = screenPos;
                        }

                        break;
                }
                yield return new WaitForEndOfFrame();
            }
            DragEnd();
            yield return null;
        }

        public virtual void DragInitiate()
        {
        }
        public virtual void DragStart()
        {
        }
        public virtual void DragUpdate(PointerEventData eventData)
        {
        }
        public virtual void DragEnd()
        {
        }
    }
}
