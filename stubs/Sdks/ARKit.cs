/*
 * Stand-in for the iOS AR plugin's hit-test sample script that anchors an AR arena. This host has
 * no AR device: the script keeps the camera it is given and places nothing.
 */
using UnityEngine;

public class UnityARHitTestExample : MonoBehaviour
{
    private Camera m_camera;

    public void SetCamera(Camera camera)
    {
        m_camera = camera;
    }
}
