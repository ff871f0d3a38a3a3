/*
 * Reads the left mouse button and mouse position in the editor, and touches on a device. The
 * default -1 lets IsScreenPressed accept any positive touch count, and any other value demands
 * exactly that many. GetOneTouchPosition returns (0, 0) unless exactly one finger is down.
 */
using UnityEngine;

public static class InputUtils {

    public static bool IsScreenPressed(int limitTouchCount = -1) {
        if(Application.isEditor) {
            return Input.GetMouseButton(0);
        } else {
            if(limitTouchCount != -1) {
                return Input.touchCount == limitTouchCount;
            } else {
                return Input.touchCount > 0;
            }
        }
    }

    public static Vector2 GetOneTouchPosition() {
        if(Application.isEditor) {
            return new Vector2(Input.mousePosition.x, Input.mousePosition.y);
        } else {
            if(Input.touchCount == 1) {
                return Input.touches[0].position;
            } else {
                return new Vector2(0f, 0f);
            }
        }
    }

}
