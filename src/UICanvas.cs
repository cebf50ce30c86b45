/*
 * Holds the static reference to the UI Canvas and gives static helpers that every window uses.
 * They place a window relative to the canvas center or the mouse, close all open windows by
 * invoking their close buttons, and check whether the pointer is over UI. Awake must run before
 * CloseAllWindows or CenterOnMouse, because both read uiCanvas. Awake also removes two template
 * windows that sit in the scene, so they never show at startup.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UICanvas : MonoBehaviour
{
    public static Canvas uiCanvas;

    private void Awake()
    {
        uiCanvas = transform.GetComponent<Canvas>();

        // Unity's Destroy takes effect at the end of the frame, so these templates are still
        // present until then.
        Destroy(transform.Find("pfWindow_Storage").gameObject);
        Destroy(transform.Find("pfWindow_NewRouteConfirm").gameObject);
    }

    public static void CloseAllWindows()
    {
        // Visits every direct child of the canvas. A child only closes if it has a "CloseBtn" with
        // a Button_UI whose ClickFunc is set; all other children are left alone.
        foreach(Transform w in uiCanvas.transform)
        {
            Transform closeBtn=w.Find("CloseBtn");
            if (closeBtn != null)
            {
                Button_UI b = closeBtn.GetComponent<Button_UI>();
                if (b != null && b.ClickFunc != null)
                {
                    closeBtn.GetComponent<Button_UI>().ClickFunc();
                }
            }
        }
    }

    public static Vector2 GetCenterPos()
    {
        return new Vector2(0, 0);
    }

    /// <summary>
    /// Moves left by half the width and up by half the height: a 400 by 300 window gives (-200,
    /// 150). This centers the window when its anchored position is its top-left corner, which
    /// matches the clamping in CenterOnMouse.
    /// </summary>
    public static Vector2 GetCenterPos(float width, float height)
    {
        return new Vector2(-width / 2f, +height / 2f);
    }

    public static void Center(Transform transform, float width, float height)
    {
        RectTransform rTrans = transform.GetComponent<RectTransform>();
        rTrans.anchoredPosition = GetCenterPos(width, height);
    }
    
    /// <summary>
    /// Takes the window size from its "BG" child. Without a BG child it logs and places the
    /// window's anchor at the origin.
    /// </summary>
    public static void Center(Transform transform)
    {
        RectTransform rTrans = transform.GetComponent<RectTransform>();

        Transform bg=transform.Find("BG");
        if (bg != null)
        {
            rTrans.anchoredPosition = GetCenterPos(bg.GetComponent<RectTransform>().rect.width, bg.GetComponent<RectTransform>().rect.height);
        }
        else
        {
            Debug.Log("No BG on " + transform);
            rTrans.anchoredPosition = GetCenterPos();
        }
    }

    /// <summary>
    /// Same as Center, but adds offset after centering, so (50, 0) moves the centered window 50
    /// units right.
    /// </summary>
    public static void CenterOffset(Transform transform, Vector2 offset)
    {
        RectTransform rTrans = transform.GetComponent<RectTransform>();

        Transform bg=transform.Find("BG");
        if (bg != null)
        {
            rTrans.anchoredPosition = offset + GetCenterPos(bg.GetComponent<RectTransform>().rect.width, bg.GetComponent<RectTransform>().rect.height);
        }
        else
        {
            Debug.Log("No BG on " + transform);
            rTrans.anchoredPosition = offset + GetCenterPos();
        }
    }

    public static void CenterOnMouse(Transform transform)
    {
        RectTransform rTrans = transform.GetComponent<RectTransform>();

        Transform bg = transform.Find("BG");
        Vector2 localPoint;
        // Converts the screen mouse position into the canvas's local space, with the canvas center
        // at 0,0.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(uiCanvas.transform as RectTransform, Input.mousePosition, uiCanvas.worldCamera, out localPoint);

        if (bg != null)
        {
            float width = bg.GetComponent<RectTransform>().rect.width;
            float height = bg.GetComponent<RectTransform>().rect.height;

            Vector2 newPos = localPoint + GetCenterPos(width, height);

            // Clamps each edge against half the canvas size. With a canvas width of 1920 (half
            // 960), a window width of 400 and a mouse x of 900: newPos.x = 900 - 200 = 700, and
            // 700 + 400 > 960, so x becomes 560. If the window is wider than the canvas, the
            // left-edge check runs second and wins.
            if (newPos.x + width > Window_Handler.canvasRect.rect.width / 2f)
                newPos.x = Window_Handler.canvasRect.rect.width / 2f - width;
            if (newPos.x < -Window_Handler.canvasRect.rect.width / 2f)
                newPos.x = -Window_Handler.canvasRect.rect.width / 2f;
            if (newPos.y - height < -Window_Handler.canvasRect.rect.height / 2f)
                newPos.y = -Window_Handler.canvasRect.rect.height / 2f + height;
            if (newPos.y > Window_Handler.canvasRect.rect.height / 2f)
                newPos.y = Window_Handler.canvasRect.rect.height / 2f;

            rTrans.anchoredPosition = newPos;
        }
        else
        {
            rTrans.anchoredPosition = localPoint;
        }
    }

    public static bool IsPointerOverGameObject()
    {
        // The EventSystem check comes first. The raycast fallback returns true on any hit at all.
        if (EventSystem.current.IsPointerOverGameObject())
            return true;

        PointerEventData m_PointerEventData = new PointerEventData(EventSystem.current);
        m_PointerEventData.position = Input.mousePosition;
        List<RaycastResult> results = new List<RaycastResult>();
        EventSystem.current.RaycastAll(m_PointerEventData, results);

        return results.Count > 0;
    }

    public static void RefreshMousePointer()
    {
        // Runs after a 0.01 second delay so the UI has settled. It raycasts at the mouse and sends
        // OnPointerEnter only to the first result that has a Button_UI, then stops.
        FunctionTimer.NewTimer(() =>
        {
            PointerEventData m_PointerEventData = new PointerEventData(EventSystem.current);
            m_PointerEventData.position = Input.mousePosition;
            List<RaycastResult> results = new List<RaycastResult>();
            EventSystem.current.RaycastAll(m_PointerEventData, results);

            foreach (RaycastResult r in results)
            {
                GameObject g = r.gameObject;
                Button_UI b = g.GetComponent<Button_UI>();
                if (b != null)
                {
                    b.OnPointerEnter(m_PointerEventData);
                    break;
                }
            }
        },0.01f);
    }
}
