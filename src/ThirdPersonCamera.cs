/*
 * Orbits a camera around target using yaw and pitch angles fed by touch deltas or mouse axes.
 * Update gathers input and clamps pitch. LateUpdate runs after the target has moved, places the
 * camera on the rotated offset and eases toward it.
 */
using UnityEngine;

public class ThirdPersonCamera : MonoBehaviour
{
    public Transform target;
    public float distance = 5.0f;
    public float height = 2.0f;
    public float mouseSensitivity = 2f;
    public float touchSensitivity = 0.1f;
    public float smoothing = 10f;

    private float currentX = 0.0f;
    private float currentY = 0.0f;

    [HideInInspector] public float touchInputX;
    [HideInInspector] public float touchInputY;

    void Start()
    {
        Vector3 angles = transform.eulerAngles;
        currentX = angles.y;
        // eulerAngles.x reads a slight upward pitch as about 350; the clamp needs it as -10.
        currentY = angles.x > 180f ? angles.x - 360f : angles.x;
    }

    void Update()
    {
        float inputX = 0f;
        float inputY = 0f;

        // Touch takes priority: a delta beyond 0.01 on either axis from MobileCameraTouch replaces
        // mouse input for that frame.
        if (Mathf.Abs(touchInputX) > 0.01f || Mathf.Abs(touchInputY) > 0.01f)
        {
            inputX = touchInputX * touchSensitivity;
            inputY = touchInputY * touchSensitivity;
        }
        else
        {
            inputX = Input.GetAxis("Mouse X") * mouseSensitivity;
            inputY = Input.GetAxis("Mouse Y") * mouseSensitivity;
        }

        currentX += inputX;
        // Subtracted so that upward pointer motion lowers the pitch angle, then kept between -10
        // and 60 degrees.
        currentY -= inputY;
        currentY = Mathf.Clamp(currentY, -10f, 60f);

        // Clearing after use means each drag delta turns the camera only once.
        touchInputX = 0f;
        touchInputY = 0f;
    }

    void LateUpdate()
    {
        if (!target) return;

        Quaternion rotation = Quaternion.Euler(currentY, currentX, 0);
        // Offset behind and above the target before rotation: with pitch 0 and yaw 0 the camera
        // sits distance units back and height units up.
        Vector3 position = new Vector3(0, height, -distance);
        Vector3 finalPos = target.position + rotation * position;

        // Lerp with factor deltaTime * smoothing closes a share of the gap each frame; smoothing
        // 10 at 60 fps moves about 17% of the remaining distance.
        transform.position = Vector3.Lerp(transform.position, finalPos, Time.deltaTime * smoothing);
        transform.LookAt(target.position + new Vector3(0, height / 2, 0));
    }
}
