/*
 * Moves a CharacterController character each frame from joystick and keyboard input, relative to
 * the camera's yaw. It also applies gravity, allows a coyote-time jump and sets Animator flags for
 * walking, running, jumping and falling. Update always runs in the same order: ground check,
 * horizontal move, jump input, then gravity and a second Move for the vertical part. The ground
 * check refills the coyote counter that Jump reads. canMove is set from outside and halts the
 * whole sequence, clearing the walk and run flags.
 */
using UnityEngine;

public class CharacterMovement : MonoBehaviour
{
    [Header("Movement Settings")]
    public float walkSpeed = 3.0f;
    public float runSpeed = 6.0f;
    public float turnSmoothTime = 0.1f;

    [Header("Jump & Gravity")]
    public float gravity = -25f;
    public float jumpHeight = 2.5f;
    /// <summary>
    /// Seconds after leaving the ground during which Jump still works; HandleGrounded refills
    /// coyoteTimeCounter to this on every grounded frame.
    /// </summary>
    private float coyoteTime = 0.2f;

    public bool canMove = true;
    public Animator animator;
    public Transform cam;

    private CharacterController controller;

    [Header("Joystick Settings")]
    public Joystick joystick;
    private float turnSmoothVelocity;
    /// <summary>
    /// Only the y component is ever changed; horizontal motion goes through its own Move call in
    /// HandleMovement.
    /// </summary>
    private Vector3 playerVelocity;
    private float coyoteTimeCounter;

    void Start()
    {
        controller = GetComponent<CharacterController>();

        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;
    }

    void Update()
    {
        if (!canMove)
        {
            ResetAnimations();
            return;
        }

        HandleGrounded();
        HandleMovement();
        if (Input.GetButtonDown("Jump")) Jump();

        // Gravity accumulates into vertical speed before it is applied, so falls speed up frame by
        // frame; with gravity -25 at 60 fps each frame adds about -0.42 m/s.
        playerVelocity.y += gravity * Time.deltaTime;
        controller.Move(playerVelocity * Time.deltaTime);

        HandleFallingAnimation();
    }

    void HandleGrounded()
    {
        if (controller.isGrounded)
        {
            coyoteTimeCounter = coyoteTime;
            // A small downward speed instead of zero keeps the next Move pressing into the ground,
            // so isGrounded stays true on later frames; upward speed is left alone.
            if (playerVelocity.y < 0) playerVelocity.y = -2f;

            if (animator != null) animator.SetBool("IsFalling", false);
        }
        else
        {
            coyoteTimeCounter -= Time.deltaTime;
        }
    }

    void HandleMovement()
    {
        // Membaca input dari joystick dan keyboard
        float h = joystick.Horizontal + Input.GetAxisRaw("Horizontal");
        float v = joystick.Vertical + Input.GetAxisRaw("Vertical");
        Vector3 direction = new Vector3(h, 0f, v).normalized;
        Vector3 moveDir = Vector3.zero;

        // LOGIC: Lari hanya jika input sangat presisi mendorong 75% ke luar joystick
        float inputMagnitude = new Vector2(h, v).magnitude;
        // Keyboard axes alone give a magnitude of 1, so any keyboard movement counts as running; a
        // joystick at 0.6 on both axes gives about 0.85 and also runs.
        bool isRunning = inputMagnitude > 0.75f || Input.GetKey(KeyCode.LeftShift);

        // Below 0.1 the input is treated as none and the walk and run flags are cleared.
        if (inputMagnitude >= 0.1f)
        {
            float currentSpeed = isRunning ? runSpeed : walkSpeed;

            // Atan2(x, z) gives the input heading measured from forward, and adding camera yaw
            // makes it camera-relative: input (1, 0) with camera yaw 30 yields 120 degrees.
            float targetAngle = Mathf.Atan2(direction.x, direction.z) * Mathf.Rad2Deg + cam.eulerAngles.y;
            // SmoothDampAngle eases across the 0/360 wrap over turnSmoothTime and needs
            // turnSmoothVelocity kept between frames, which is why it is a field.
            float angle = Mathf.SmoothDampAngle(transform.eulerAngles.y, targetAngle, ref turnSmoothVelocity, turnSmoothTime);

            transform.rotation = Quaternion.Euler(0f, angle, 0f);
            // The move uses targetAngle rather than the smoothed angle, so the character travels
            // in the input direction at once while its body is still turning.
            moveDir = Quaternion.Euler(0f, targetAngle, 0f) * Vector3.forward;

            // Gerakkan karakter pake kecepatan yang sesuai
            // Grounded is read before this move: a move with no downward part does not touch the ground.
            bool grounded = controller.isGrounded;
            controller.Move(moveDir.normalized * currentSpeed * Time.deltaTime);

            if (animator != null && grounded)
            {
                // Kalo inputnya sedikit, bakal jalan santai (Walking)
                // Kalo input mentok, baru lari kencang (Running)
                animator.SetBool("IsWalking", !isRunning);
                animator.SetBool("IsRunning", isRunning);
            }
        }
        else
        {
            ResetAnimations();
        }
    }

    public void Jump()
    {
        if (coyoteTimeCounter > 0f)
        {
            // Solves v = sqrt(2 * h * |g|) to reach jumpHeight; with 2.5 and -25 this is
            // sqrt(125), about 11.2 m/s, and the product is positive only while gravity is
            // negative.
            playerVelocity.y = Mathf.Sqrt(jumpHeight * -2f * gravity);
            // Emptying the counter stops a second press within the same window from jumping again.
            coyoteTimeCounter = 0f;

            if (animator != null)
            {
                animator.SetBool("IsWalking", false);
                animator.SetBool("IsRunning", false);
                animator.SetTrigger("Jump");
            }
        }
    }

    void HandleFallingAnimation()
    {
        // The -1 threshold keeps the rising part and apex of a jump from counting as falling.
        if (animator != null && !controller.isGrounded && playerVelocity.y < -1f)
        {
            animator.SetBool("IsFalling", true);
            animator.SetBool("IsWalking", false);
            animator.SetBool("IsRunning", false);
        }
    }

    void ResetAnimations()
    {
        if (animator != null)
        {
            animator.SetBool("IsWalking", false);
            animator.SetBool("IsRunning", false);
        }
    }
}
