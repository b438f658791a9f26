using UnityEngine;

/// <summary>
/// Billboard: keeps the object turned the same way as the main camera.
/// </summary>
public class CameraFacing : MonoBehaviour
{

    // Update is called once per frame
    void Update()
    {
        transform.LookAt(
            transform.position + Camera.main.transform.rotation * Vector3.forward,
            Camera.main.transform.rotation * Vector3.up);
    }
}
