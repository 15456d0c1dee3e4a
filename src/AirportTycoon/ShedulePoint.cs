/*
 * Registers each schedule cell in ContractManager's point grid during Awake and measures the
 * cell's world-space size in Start. The cell receives pointer raycasts only while the current
 * contract has a duplicate view, so hovering marks it as the current point only in that state.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace AirportTycoon
{
    /// <summary>
    /// Schedule board cell. Each cell registers itself in ContractManager.Instance.points by (slot,
    /// place) and becomes the current point while the pointer is over it.
    /// </summary>
    public class ShedulePoint : EventTrigger
    {
        public int numberPoint;
        public ShedulePlace place;
        Image image;

        [HideInInspector]
        public float width;
        [HideInInspector]
        public float height;
        Image headerImage;

        public int i, j;

        public ApplyContractView contractView;

        void Awake()
        {
            SheduleHour hour = place.hour;
            // Rows step four per hour: numberHour 2 with numberPoint 3 gives i = 11.
            i = (hour.numberHour) * 4 + numberPoint;
            j = place.numberPlace;

            // Runs in Awake, so place.hour and ContractManager.Instance with its points grid must
            // already exist at that point.
            ContractManager.Instance.points[i, j] = this;
        }

        void Start()
        {
            image = GetComponent<Image>();
            RectTransform r = GetComponent<RectTransform>();
            Vector3[] corners = new Vector3[4];
            r.GetWorldCorners(corners);
            // GetWorldCorners fills bottom-left, top-left, top-right, bottom-right, so width is
            // the bottom edge and height the left edge, both in world units.
            width = (corners[0] - corners[3]).magnitude;
            height = (corners[0] - corners[1]).magnitude;
            
        }

        public bool isActive()
        {
            // A cell bound to a contract view is usable only while that view is the active one,
            // and any cell also needs its hour to be active.
            if (contractView != null && contractView != ContractManager.Instance.currentContract.activeContractView)
                return false;
            if (!place.hour.isActive)
                return false;

            return true;

        }

        void Update()
        {
            if (ContractManager.Instance.currentContract != null)
            image.raycastTarget = ContractManager.Instance.currentContract.dublicateContractView != null;
            else
            {
                image.raycastTarget = false;
            }
        }

        public override void OnPointerEnter(PointerEventData eventData)
        {
            base.OnPointerEnter(eventData);
            ContractManager.Instance.currentPoint = this;
        }

        public override void OnPointerExit(PointerEventData eventData)
        {
            base.OnPointerExit(eventData);
        }
    }
}
