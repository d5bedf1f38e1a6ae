/*
 * Logs each pointer and drag event that Unity's event system sends to this object, writing the
 * event name to the console. During a drag it also logs the pointer's screen position and its
 * movement since the previous drag event.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Testing {
    public class UIEventReporter :
    MonoBehaviour, 
    IPointerDownHandler, 
    IPointerEnterHandler,  
    IPointerExitHandler, 
    IPointerUpHandler,
    IBeginDragHandler,
    IEndDragHandler,
    IDragHandler,
    IInitializePotentialDragHandler
    {
        public void OnPointerDown (PointerEventData eventData)
        {
            Debug.Log("OnPointerDown");
        }
        
        public void OnPointerEnter (PointerEventData eventData)
        {
            Debug.Log("OnPointerEnter");
        }   
        
        public void OnPointerExit (PointerEventData eventData)
        {
            Debug.Log("OnPointerExit");
        }

        public void OnPointerUp (PointerEventData eventData)
        {
            Debug.Log("OnPointerUp");
        }
        
        public void OnBeginDrag (PointerEventData eventData)
        {
            Debug.Log("OnBeginDrag");
        }
        
        public void OnEndDrag (PointerEventData eventData)
        {
            Debug.Log("OnEndDrag");
        }
        
        public void OnDrag (PointerEventData eventData)
        {
            // position is in screen pixels, and delta is the change since the last drag event.
            Debug.Log("OnDrag: " + eventData.position + ", " + eventData.delta);
        }
        
        public void OnInitializePotentialDrag (PointerEventData eventData)
        {
            // Fires when a press lands on this object as a possible drag target, ahead of
            // OnBeginDrag.
            Debug.Log("OnInitializePotentialDrag");
        }
    }   
}
