/*
 * Reports the current frame's mouse movement, scaled by frame time, in dx and dy while the left
 * button is held. A press anchors the previous position so the first delta is zero. A release
 * switches the component off, so it reports zero until SetIsOn(true) turns it back on.
 */
using UnityEngine;

namespace LANRIDOR {
    public class SimpleSwipe: MonoBehaviour {
        public float dx;
        public float dy;

        private float mouseCurrX;
        private float mousePrevX;
        private float mouseCurrY;
        private float mousePrevY;

        public bool isUnscaledDeltaTime;

        private bool tracking;
        private float pressTimeLeft;

        public bool isOn = true;

        public void SetIsOn(bool b) {
            isOn = b;
            if (!isOn) {
                mouseCurrX = 0;
                mousePrevX = 0;
                mouseCurrY = 0;
                mousePrevY = 0;
                dy = 0;
                dx = 0;
            }
        }
        void Update() {
            if (isOn) {
                if (Input.GetMouseButtonDown(0)) {
                    // Tracking lasts at most 1000 seconds of held time before the countdown below
                    // goes negative and stops it.
                    pressTimeLeft = 1000;
                    tracking = true;
                    dy = 0;
                    mouseCurrX = Input.mousePosition.x;
                    mousePrevX = mouseCurrX;
                    mouseCurrY = Input.mousePosition.y;
                    mousePrevY = mouseCurrY;
                }
                if (Input.GetMouseButtonUp(0)) {
                    // The rest of this block still runs this frame, so the release frame can still
                    // report that frame's movement; zero follows from the next frame.
                    isOn = false;
                    dy = 0;
                    dx = 0;
                }

                if (pressTimeLeft < 0) {
                    pressTimeLeft = 0;
                    tracking = false;
                }
                else {
                    if (isUnscaledDeltaTime) {
                        pressTimeLeft -= Time.unscaledDeltaTime;
                    }
                    else {
                        pressTimeLeft -= Time.deltaTime;
                    }
                    if (tracking) {
                        mousePrevX = mouseCurrX;
                        mouseCurrX = Input.mousePosition.x;
                        dx = mouseCurrX - mousePrevX;
                        mousePrevY = mouseCurrY;
                        mouseCurrY = Input.mousePosition.y;
                        dy = mouseCurrY - mousePrevY;
                    }
                }
                if (isUnscaledDeltaTime) {
                    // Turns pixels per frame into a time-scaled amount, e.g. a 20 px move at 0.016
                    // s becomes 0.32.
                    dx = dx * Time.unscaledDeltaTime;
                    dy = dy * Time.unscaledDeltaTime;
                }
                else {
                    dx = dx * Time.deltaTime;
                    dy = dy * Time.deltaTime;
                }
            }
            else {
                dx = 0;
                dy = 0;
            }
        }
    }
}
