/*
 * While switched on, eases the panel's x toward its position at activation plus the mouse's
 * horizontal travel since then, clamped between leftBorderX and half the screen width.
 * SetActiveSwipe(true) records both anchors and must come before dragging.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LANRIDOR {
    public class SwipePanelLevel: MonoBehaviour {
        public float speed = 1f;
        public bool isOn = false;
        public float leftBorderX;

        private Transform tr;
        private RectTransform rtr;

        private Vector3 target;
        private Vector3 targetStart;

        private Vector3 posStart;
        private Vector3 posDelta;
        private float px;

        void Awake() {
            tr = GetComponent<Transform>();
            rtr = GetComponent<RectTransform>();
        }

        public void SetActiveSwipe(bool b) {
            isOn = b;
            if (isOn) {
                targetStart = Input.mousePosition;
                posStart = tr.position;
                px = tr.position.x;
            }
        }

        void Update() {
            if (isOn) {
                target = posStart + new Vector3((Input.mousePosition - targetStart).x, 0, 0);
                px = Mathf.Lerp(px, target.x, Time.deltaTime * speed);
                tr.position = new Vector3(px, tr.position.y, tr.position.z);
                if (leftBorderX > tr.position.x) {
                    tr.position = new Vector3(leftBorderX, tr.position.y, tr.position.z);
                    px = leftBorderX;
                }
                else if (tr.position.x > Screen.width / 2) {
                    tr.position = new Vector3((Screen.width / 2), tr.position.y, tr.position.z);
                    px = Screen.width / 2;
                }
            }
        }
    }
}
