/*
 * Spins its object about z at 180 degrees a second.
 */
using UnityEngine;

public class Spinner : MonoBehaviour
{

   
	void Update ()
    {
        transform.Rotate(new Vector3(0, 0, 360) * Time.deltaTime / 2);
	}
}
