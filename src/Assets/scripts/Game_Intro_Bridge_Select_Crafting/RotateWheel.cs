/*
 * Clamps the shared rotSpeed to 0–1000 each frame, then spins this transform that many degrees per
 * second, in negative z.
 */
using UnityEngine;

public class RotateWheel: MonoBehaviour {
    public static float rotSpeed = 1000;
    void Update () {
        if(rotSpeed < 0)
        {
            rotSpeed = 0;
        }
        else if(rotSpeed > 1000)
        {
            rotSpeed = 1000;
        }
        transform.localRotation = Quaternion.Euler(new Vector3(0,0,transform.localRotation.eulerAngles.z + Time.deltaTime * -rotSpeed));

    }
}
