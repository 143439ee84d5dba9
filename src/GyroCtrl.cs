using UnityEngine;

/// <summary>
/// While enabled, turns its camera with the device's attitude.
/// </summary>
public class GyroCtrl : MonoBehaviour
{
    void Update()
    {
        // The attitude is right-handed; flipping z and w turns it into Unity's left-handed frame,
        // and the 90 degrees about x make the camera look out of the back of the device.
        Quaternion attitude = Input.gyro.attitude;
        Quaternion deviceRotation = new Quaternion(attitude.x, attitude.y, -attitude.z, -attitude.w);
        transform.localRotation = Quaternion.Euler(90.0f, 0.0f, 0.0f) * deviceRotation;
    }
}
