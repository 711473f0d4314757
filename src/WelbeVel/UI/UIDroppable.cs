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
    //you must have a rigidbody2d attached to your collider
    [RequireComponent(typeof(Rigidbody2D))]
    //you must have a collider attached
    [RequireComponent(typeof(Collider2D))]
    public class UIDroppable : UIButton
    {
        BoxCollider2D myColl;
        bool colliderStay;

        public UIDraggable curDragable;
        // Units per second that MoveToPosition covers; pixels on a screen space canvas.
        public float MoveSpeed = 1000f;

        protected override void Awake()
        {
            base.Awake();

            if (myColl == null)
                myColl = GetComponent<BoxCollider2D>();

            if (myColl == null)
                myColl = this.gameObject.AddComponent<BoxCollider2D>();

            RectTransform rt = Target as RectTransform;

            myColl.size = rt.sizeDelta;
            myColl.isTrigger = true;

            //check for stuff
            Rigidbody2D rigidBody = GetComponent<Rigidbody2D>();
            if (rigidBody == null)
            {
                Debug.LogError("No rigidbody2D found on : " + this.gameObject.name);
            }
            else
            {
                //Setup so the rigidbody will behave ideal for triggers
                rigidBody.isKinematic = true;
                rigidBody.collisionDetectionMode = CollisionDetectionMode2D.Discrete;
                rigidBody.constraints = RigidbodyConstraints2D.None;
            }
        }
        public override void OnPointerClick(PointerEventData eventData) { }
        public override void OnPointerDown(PointerEventData eventData) { }

        public override void OnPointerEnter(PointerEventData eventData) { }
        public override void OnPointerExit(PointerEventData eventData) { }
        public override void OnPointerUp(PointerEventData eventData) { }

        //detects if any collider objects have entered the draggable object
        public void OnTriggerEnter2D(Collider2D col)
        {
            curDragable = col.GetComponent<UIDraggable>();
        }

        public void OnTriggerExit2D(Collider2D col)
        {
            curDragable = null;
        }

        int Order()
        {
            return 1;
        }
        public IEnumerator MoveToPosition(Transform moveTarget)
        {
            Vector2 lastPosition = transform.position;
            Vector2 startPosition = moveTarget.transform.position;
            float startTime = Time.time;
            float journeyLength = Vector3.Distance(moveTarget.transform.position, lastPosition);
            while ((Vector2)moveTarget.transform.position != lastPosition)
            {
                float distCovered = (Time.time - startTime) * MoveSpeed;

                // Fraction of journey completed equals current distance divided by total distance.
                float fracJourney = distCovered / journeyLength;

                // Set our position as a fraction of the distance between the markers.
                moveTarget.transform.position = Vector3.Lerp(startPosition, lastPosition, fracJourney);
                yield return new WaitForEndOfFrame();
            }
            Debug.Log("transition complete");
            moveTarget.transform.parent = transform;
            moveTarget.SetAsLastSibling();
        }
    }
}
