/*
 * Switches on each assigned object in the ads array once, on Awake, skipping empty slots.
 */
using UnityEngine;

public class AdsActivator:MonoBehaviour
{
    public bool destroy;
    public GameObject[] ads;
    void Awake()
    {
        for (int i = 0; i < ads.Length; i++)
        {
            if (ads[i] != null)
                ads[i].SetActive(true);
        }
    }
}
