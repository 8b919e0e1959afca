/*
 * After other updates, eases its position toward a point built from the target and offset, and its
 * rotation toward one built from the target's Euler angles, each by frame time times its damping.
 * With no target it logs an error and stays put.
 */
using UnityEngine;

public class SmoothFollow : MonoBehaviour {
    public LayerMask wallClipMask;
    [SerializeField]
    public Transform target;
    [SerializeField]
    private float positionDamping;
    [SerializeField]
    private float rotationDamping;
    public Vector3 offset;

    void Awake() {
        
    }

    void LateUpdate() {
        if (!target) {
            Debug.LogError("There is no target!"); return;
        }
        Vector3 wantedPosition = target.TransformPoint(offset).XZ(target.position + offset);

        transform.position = Vector3.Lerp(transform.position, wantedPosition, Time.deltaTime * positionDamping);

        Quaternion wantedRotation = Quaternion.Euler(target.eulerAngles.Y(transform.eulerAngles));
        transform.rotation = Quaternion.Lerp(transform.rotation, wantedRotation, Time.deltaTime * rotationDamping);

    }
}
