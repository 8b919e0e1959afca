/*
 * Turns the object about its Y axis using unscaled time, so it keeps spinning while timeScale is
 * 0.
 */
using UnityEngine;

public class SpinSkinModel : MonoBehaviour
{
    [SerializeField]
    private float speed = 1f;
	
	void Update ()
    {
        transform.Rotate(new Vector3(0, Time.unscaledDeltaTime * speed, 0));
    }
}
