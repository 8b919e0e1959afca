/*
 * An empty Unity component whose Start and Update do nothing.
 */
using UnityEngine;

public class ButtonBuyRiseItemScript : MonoBehaviour
{
    void Start()
    {

    }

    void Update()
    {
    }
}
