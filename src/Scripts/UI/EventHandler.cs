/*
 * Catches pointer events on a UI element and forwards pointer down, drag and up to the target
 * GameObject via SendMessage, passing the event data along. Click, enter and exit do nothing, and
 * target must be assigned before the forwarding handlers fire.
 */
using UnityEngine;
using System.Collections.Generic;  //导入集合类
using UnityEngine.EventSystems;
using UnityEngine.UI;  //导入组件类
using System;  //导入系统类
public class EventHandler : MonoBehaviour,
IPointerClickHandler,
IPointerEnterHandler,
IPointerExitHandler,
IPointerDownHandler,
IDragHandler,
IPointerUpHandler {
    public GameObject target;
    public void OnPointerClick(PointerEventData eventData) {
        {
            // Unity gives the left mouse button pointerId -1 and the right button -2; neither
            // branch does anything yet.
            if (eventData.pointerId == -1) {
            } // 鼠标左键
            else if (eventData.pointerId == -2) {
            } // 鼠标右键
        }
    }
    public void OnPointerEnter(PointerEventData eventData) {
    }
    public void OnPointerExit(PointerEventData eventData) {
    }
    public void OnPointerDown(PointerEventData eventData) {
        // DontRequireReceiver lets the target ignore events it has no method for, without raising
        // an error.
        target.SendMessage("OnPointerDown", eventData, SendMessageOptions.DontRequireReceiver);
    }
    public void OnDrag(PointerEventData eventData) {
        target.SendMessage("OnDrag", eventData, SendMessageOptions.DontRequireReceiver);
    }
    public void OnPointerUp(PointerEventData eventData) {
        target.SendMessage("OnPointerUp", eventData, SendMessageOptions.DontRequireReceiver);
    }
}
