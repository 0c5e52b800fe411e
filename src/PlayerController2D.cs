/*
 * Drives a 2D platformer character. Update reads input, runs the coyote and jump-buffer timers,
 * jumps, crouches, flips facing, triggers attacks and heals, and measures falls for damage.
 * FixedUpdate refreshes the ground and wall checks and writes horizontal velocity plus extra
 * gravity, so Update acts on the ground state from the latest physics step. PlayerHealth's damage
 * event and its Respawn call pause control through coroutines, and registered IPlayerModule
 * objects are told about jumps, landings, attacks and damage.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody2D))]
public class PlayerController2D : MonoBehaviour
{
    [Header("Movement")]
    public float moveSpeed = 7f;
    public float speedBoostMultiplier = 1.6f;

    [Header("Jumping")]
    public float jumpForce = 14f;

    /// <summary>
    /// Jumps restored on landing when double jump is off; JumpsWhenGrounded chooses between this
    /// and two.
    /// </summary>
    public int maxJumps = 1;

    /// <summary>
    /// Extra gravity multipliers applied in FixedUpdate: fallMultiplier while moving down,
    /// lowJumpMultiplier while rising with jump released, which gives a shorter hop on a tap.
    /// </summary>
    public float fallMultiplier = 2.5f;
    public float lowJumpMultiplier = 2f;

    [Tooltip("Seconds after walking off a ledge where a jump is still allowed.")]
    public float coyoteTime = 0.12f;

    [Tooltip("Seconds before landing where a jump press is remembered and fired on landing.")]
    public float jumpBufferTime = 0.15f;

    [Header("Ground Check")]
    public float groundCheckRadius = 0.15f;

    [Tooltip("Only these layers count as ground. Triggers are always ignored regardless of layer.")]
    public LayerMask groundLayer = ~0;

    [Header("Abilities")]
    public bool hasDoubleJump;
    public bool hasSpeedBoost;

    [Header("Fall Damage")]
    [Tooltip("Minimum fall height (in Unity units) before any damage is dealt.")]
    public float fallDamageMinHeight = 3f;

    [Tooltip("Damage dealt per Unity unit fallen above the minimum threshold.")]
    public float fallDamagePerUnit = 5f;

    [Tooltip("Maximum fall damage cap. 0 = no cap.")]
    public float fallDamageMax = 0f;

    [Header("Crouch")]
    public float crouchSpeedMultiplier = 0.4f;
    public Vector2 crouchColliderSize = new Vector2(1f, 0.5f);
    public Vector2 crouchColliderOffset = new Vector2(0f, -0.25f);

    [Header("Revive")]
    [Tooltip("How long to suppress input after respawn. Match this to your Revive clip length. Set 0 to skip.")]
    public float reviveAnimationDuration = 0.8f;

    private Rigidbody2D _rb;
    private Collider2D _col;
    private Animator _animator;
    private PlayerHealth _playerHealth;
    private FlowerInventory _flowerInventory;
    private PlayerAttack _playerAttack;
    private PlayerInputActions _input;

    private bool _isGrounded;
    private bool _isTouchingWall;
    private bool _isDamaged;
    private bool _isCrouching;
    private int _jumpsRemaining;

    private float _moveInput;
    private float _coyoteTimer;
    private float _jumpBufferTimer;
    private bool _wasGroundedLastFrame;

    private Vector2 _originalColliderSize;
    private Vector2 _originalColliderOffset;
    private OneWayPlatform _currentOneWayPlatform;

    // Fall damage tracking
    private float _fallPeakY;
    private bool _isFalling;
    /// <summary>
    /// Public so other code can make the next landing deal no fall damage; the flag is cleared on
    /// that landing.
    /// </summary>
    public bool FallDamageIgnoreNextLand;

    private readonly System.Collections.Generic.List<IPlayerModule> _modules = new System.Collections.Generic.List<IPlayerModule>();

    // Stored so CheckGrounded can pass it to OverlapCircle without
    // allocating a new filter every frame.
    private ContactFilter2D _solidFilter;

    // The jumps the player has on landing: two with double jump.
    private int JumpsWhenGrounded => hasDoubleJump ? 2 : maxJumps;

    public void RegisterModule(IPlayerModule module)
    {
        // Duplicate registrations are ignored, so a module is notified once per event.
        if (!_modules.Contains(module))
            _modules.Add(module);
    }

    public void UnregisterModule(IPlayerModule module)
    {
        _modules.Remove(module);
    }

    private void Awake()
    {
        _rb = GetComponent<Rigidbody2D>();
        _col = GetComponent<Collider2D>();
        _animator = GetComponent<Animator>();
        _playerHealth = GetComponent<PlayerHealth>();
        _flowerInventory = GetComponent<FlowerInventory>();
        _playerAttack = GetComponent<PlayerAttack>();

        // A new zero-friction material per instance means contact with floors and walls does not
        // slow the horizontal velocity set in FixedUpdate. This line expects a Collider2D on the
        // same object.
        var noFriction = new PhysicsMaterial2D("NoFriction");
        noFriction.friction = 0f;
        noFriction.bounciness = 0f;
        _col.sharedMaterial = noFriction;

        _jumpsRemaining = maxJumps;
        _fallPeakY = transform.position.y;
        _input = new PlayerInputActions();

        // Only capsule and box colliders are remembered and resized by SetCrouch; other shapes
        // keep their size while crouching.
        if (_col is CapsuleCollider2D capsule)
        { _originalColliderSize = capsule.size; _originalColliderOffset = capsule.offset; }
        else if (_col is BoxCollider2D box)
        { _originalColliderSize = box.size; _originalColliderOffset = box.offset; }

        // Build a solid-only contact filter once so CheckGrounded/CheckWall
        // don't need to skip triggers every frame.
        _solidFilter = new ContactFilter2D();
        _solidFilter.SetLayerMask(groundLayer);
        _solidFilter.useTriggers   = false;
        _solidFilter.useLayerMask  = true;
    }

    private void OnEnable()
    {
        _input.Player.Enable();
        if (_playerHealth != null)
            _playerHealth.OnDamaged += HandleDamaged;
    }

    private void OnDisable()
    {
        _input.Player.Disable();
        if (_playerHealth != null)
            _playerHealth.OnDamaged -= HandleDamaged;

        // Scenes reload on death, which disables the objects running DamageRoutine /
        // ReviveRoutine mid-WaitUntil. Left running that WaitUntil never sees IsKnockedBack
        // clear and leaves _isDamaged stuck true, after which nothing will ever clear it
        // again. Tear both flags down here so the next DamageRoutine starts from a clean slate.
        StopAllCoroutines();
        _isDamaged  = false;
        SetCrouch(false);
        _isReviving  = false;

        // Also clear animator triggers so they don't fire on the next scene's player.
        if (_animator != null)
        {
            _animator.ResetTrigger("Jump");
            _animator.ResetTrigger("Damage");
            _animator.ResetTrigger("Die");
            _animator.ResetTrigger("Revive");
            _animator.SetBool("IsDead", false);
            _animator.SetBool("IsCrouching", false);
        }
    }

    private void HandleDamaged()
    {
        // Ignores hits while a DamageRoutine is already running, so repeated damage does not stack
        // coroutines.
        if (_isDamaged) return;
        StartCoroutine(DamageRoutine());
    }

    private System.Collections.IEnumerator DamageRoutine()
    {
        _isDamaged = true;
        // Cancel any in-progress jump animation so Damage plays immediately.
        _animator.ResetTrigger("Jump");
        _animator.SetTrigger("Damage");
        NotifyModules((IPlayerModule m) => m.OnPlayerDamaged());

        // Wait until knockback force has dissipated before accepting input again.
        yield return new WaitUntil(() => _playerHealth == null || !_playerHealth.IsKnockedBack);

        // Reset the trigger so if the player died mid-hurt the death animation
        // isn't immediately preempted by a stale Damage trigger on the next frame.
        _animator.ResetTrigger("Damage");
        // When the hit came with no source, PlayerHealth never starts knockback, so the wait above
        // ends almost at once and control returns quickly.
        _isDamaged = false;
    }

    private bool _isReviving;

    public void BeginRevive()
    {
        // A zero or negative duration skips the routine, so input is not paused after respawn.
        if (reviveAnimationDuration <= 0f) return;
        StartCoroutine(ReviveRoutine());
    }

    private System.Collections.IEnumerator ReviveRoutine()
    {
        _isReviving = true;
        // Zeroing velocity stops leftover motion, and FixedUpdate stops writing velocity while
        // _isReviving is set. WaitForSeconds counts scaled time.
        _rb.linearVelocity = Vector2.zero;
        yield return new WaitForSeconds(reviveAnimationDuration);
        _isReviving = false;
    }

    private void Update()
    {
        // Movement, jump, crouch, heal and attack input is ignored while any of these hold; the
        // timers and fall tracking below still run.
        bool suppressInput = _isDamaged || _isReviving
            || (_playerHealth != null && (_playerHealth.IsKnockedBack || _playerHealth.IsDead));

        if (_isGrounded) _coyoteTimer = coyoteTime;
        else
        {
            // Coyote time ran out without a jump: the ground jump is gone, only air jumps are left.
            if (_coyoteTimer > 0f && _coyoteTimer <= Time.deltaTime && _jumpsRemaining == JumpsWhenGrounded)
                _jumpsRemaining--;
            _coyoteTimer -= Time.deltaTime;
        }

        // A press is remembered for jumpBufferTime seconds; landing within that time lets
        // CheckGrounded refill jumps, and the buffered jump then fires in Update.
        if (_input.Player.Jump.WasPressedThisFrame()) _jumpBufferTimer = jumpBufferTime;
        else _jumpBufferTimer -= Time.deltaTime;

        if (!suppressInput)
        {
            _moveInput = _input.Player.Move.ReadValue<Vector2>().x;
            // Facing is set by the sign of localScale.x, keeping its magnitude; zero input keeps
            // the current facing.
            if (_moveInput > 0f)
                transform.localScale = new Vector3(Mathf.Abs(transform.localScale.x), transform.localScale.y, transform.localScale.z);
            else if (_moveInput < 0f)
                transform.localScale = new Vector3(-Mathf.Abs(transform.localScale.x), transform.localScale.y, transform.localScale.z);

            // Pass through one-way platform when pressing crouch while grounded
            if (_input.Player.Crouch.WasPressedThisFrame() && _isGrounded && _currentOneWayPlatform != null)
            {
                // Dropping through uses up the frame: the buffered jump is cleared and crouch and
                // jump are not processed.
                _currentOneWayPlatform.PassThrough();
                _jumpBufferTimer = 0f;
            }
            else
            {
                // Normal crouch: hold crouch while grounded
                if (_input.Player.Crouch.IsPressed() && _isGrounded)
                    SetCrouch(true);
                else if (!_input.Player.Crouch.IsPressed() && _isCrouching)
                    SetCrouch(false);

                bool onValidSurface = _coyoteTimer > 0f || _jumpsRemaining > 0;
                bool canJump = onValidSurface && !_isCrouching;

                // Needs a buffered press, no crouch and a jump left. The jump sets vertical speed
                // to jumpForce rather than adding to it, and clearing coyote time stops the ledge
                // rule above from taking another jump.
                if (_jumpBufferTimer > 0f && canJump && _jumpsRemaining > 0)
                {
                    _rb.linearVelocity = new Vector2(_rb.linearVelocity.x, jumpForce);
                    _jumpsRemaining--;
                    _jumpBufferTimer = 0f;
                    _coyoteTimer = 0f;
                    _animator.SetTrigger("Jump");
                    NotifyModules((IPlayerModule m) => m.OnPlayerJump());
                }
            }

            if (_input.Player.Heal.WasPressedThisFrame())
                _flowerInventory?.UseFlower();

            if (_input.Player.Attack.WasPressedThisFrame())
            {
                _playerAttack?.PerformAttack();
                NotifyModules((IPlayerModule m) => m.OnPlayerAttack());
            }
        }
        else
        {
            // Zeroed so the wall check and the Speed animator parameter see no movement during
            // suppression.
            _moveInput = 0f;
        }

        // Standing — the peak is where the player stands; rising — keep tracking the peak height
        if (_isGrounded && _wasGroundedLastFrame)
            _fallPeakY = transform.position.y;
        else if (_rb.linearVelocity.y >= 0f || _isGrounded)
            _fallPeakY = Mathf.Max(_fallPeakY, transform.position.y);

        // Track falling state — write only on change so the flag doesn't thrash every frame
        bool falling = !_isGrounded && _rb.linearVelocity.y < -0.1f;
        if (falling != _isFalling)
        {
            _isFalling = falling;
            _animator.SetBool("IsFalling", _isFalling);
        }

        // Landing detection — apply fall damage
        if (_isGrounded && !_wasGroundedLastFrame)
        {
            NotifyModules((IPlayerModule m) => m.OnPlayerLand());

            if (FallDamageIgnoreNextLand)
            {
                FallDamageIgnoreNextLand = false;
            }
            else
            {
                // Example: peak 10, landing at 2 gives 8; with min 3 and 5 per unit that is (8 −
                // 3) × 5 = 25, capped only when fallDamageMax is above zero, then rounded to an
                // int.
                float fallDistance = _fallPeakY - transform.position.y;
                if (fallDistance > fallDamageMinHeight && _playerHealth != null)
                {
                    float damage = (fallDistance - fallDamageMinHeight) * fallDamagePerUnit;
                    if (fallDamageMax > 0f)
                        damage = Mathf.Min(damage, fallDamageMax);
                    _playerHealth.TakeDamage(Mathf.RoundToInt(damage));
                }
            }
            // Resetting the peak to the landing height starts the next fall measurement from here.
            _fallPeakY = transform.position.y;
        }
        // Stored after the landing check, so that check sees a change only on the first grounded
        // frame.
        _wasGroundedLastFrame = _isGrounded;

        _animator.SetFloat("Speed", Mathf.Abs(_moveInput));
        _animator.SetBool("IsGrounded", _isGrounded);
        _animator.SetFloat("VerticalVelocity", _rb.linearVelocity.y);
        _animator.SetBool("IsCrouching", _isCrouching);
    }

    private void SetCrouch(bool crouch)
    {
        if (_isCrouching == crouch) return;
        _isCrouching = crouch;

        if (_col is CapsuleCollider2D capsule)
        { capsule.size = crouch ? crouchColliderSize : _originalColliderSize; capsule.offset = crouch ? crouchColliderOffset : _originalColliderOffset; }
        else if (_col is BoxCollider2D box)
        { box.size = crouch ? crouchColliderSize : _originalColliderSize; box.offset = crouch ? crouchColliderOffset : _originalColliderOffset; }
    }

    private void FixedUpdate()
    {
        CheckGrounded();
        CheckWall();

        if (_playerHealth != null && (_playerHealth.IsKnockedBack || _playerHealth.IsDead))
            return;

        if (_isDamaged || _isReviving) return;

        float speed = hasSpeedBoost ? moveSpeed * speedBoostMultiplier : moveSpeed;
        if (_isCrouching) speed *= crouchSpeedMultiplier;

        // Horizontal speed is replaced, not added to, each step; it is forced to zero while
        // airborne and pressing into a wall.
        float targetX = (_isTouchingWall && !_isGrounded) ? 0f : _moveInput * speed;
        _rb.linearVelocity = new Vector2(targetX, _rb.linearVelocity.y);

        // Adds (multiplier − 1) × gravity on top of the body's own gravity. Example: gravity −9.81
        // and fallMultiplier 2.5 add about −14.7 × fixedDeltaTime to the vertical speed each
        // falling step.
        if (_rb.linearVelocity.y < 0f)
            _rb.linearVelocity += Vector2.up * (Physics2D.gravity.y * (fallMultiplier - 1f) * Time.fixedDeltaTime);
        else if (_rb.linearVelocity.y > 0f && !_input.Player.Jump.IsPressed())
            _rb.linearVelocity += Vector2.up * (Physics2D.gravity.y * (lowJumpMultiplier - 1f) * Time.fixedDeltaTime);
    }

    private void CheckGrounded()
    {
        float footY = transform.position.y - _col.bounds.extents.y;
        Vector2 groundCheckPosition = new Vector2(transform.position.x, footY);
        // At most eight overlaps are returned; the filter already drops triggers and layers
        // outside groundLayer.
        var hitBuffer = new Collider2D[8];
        int hitCount = Physics2D.OverlapCircle(groundCheckPosition, groundCheckRadius, _solidFilter, hitBuffer);

        bool wasGrounded = _isGrounded;
        _isGrounded = false;
        _currentOneWayPlatform = null;

        for (int i = 0; i < hitCount; i++)
        {
            if (hitBuffer[i] == null || hitBuffer[i].gameObject == gameObject) continue;

            var effector = hitBuffer[i].GetComponent<PlatformEffector2D>();
            if (effector != null && effector.useOneWay)
            {
                // Only count as grounded if the player's feet are above the platform's upper surface.
                // Use max.y (upper face of a thin platform
                // collider) so the check passes correctly. Without the groundCheckRadius
                // allowance, a player standing exactly on a one-way platform would never
                // be considered grounded because their feet sit right at the surface
                // boundary and the platform's bounds.max.y is slightly above footY.
                bool isAbove = hitBuffer[i].bounds.max.y <= footY + groundCheckRadius;
                if (!isAbove) continue; // skip — no real surface contact from below or level

                // Remembered so Update can call PassThrough when crouch is pressed; null when the
                // platform has no OneWayPlatform.
                _currentOneWayPlatform = hitBuffer[i].GetComponent<OneWayPlatform>();
            }

            _isGrounded = true;
            break;
        }

        // Jumps are refilled only on the step when grounding begins, not on every step while
        // standing.
        if (_isGrounded && !wasGrounded)
            _jumpsRemaining = JumpsWhenGrounded;
    }

    private void CheckWall()
    {
        // No horizontal input means no wall check; the circle sits on the side the player is
        // moving toward, at half the ground-check radius.
        if (Mathf.Approximately(_moveInput, 0f)) { _isTouchingWall = false; return; }

        Vector2 wallCheckPosition = new Vector2(transform.position.x, transform.position.y) + Vector2.right * (Mathf.Sign(_moveInput) * _col.bounds.extents.x);
        var hitBuffer = new Collider2D[8];
        int hitCount = Physics2D.OverlapCircle(wallCheckPosition, groundCheckRadius * 0.5f, _solidFilter, hitBuffer);

        _isTouchingWall = false;
        for (int i = 0; i < hitCount; i++)
        {
            if (hitBuffer[i].gameObject != gameObject)
            { _isTouchingWall = true; return; }
        }
    }

    private void NotifyModules(System.Action<IPlayerModule> action)
    {
        // Iterating backwards lets a module unregister itself inside its callback without the next
        // module being skipped; null entries are passed over.
        for (int i = _modules.Count - 1; i >= 0; i--)
            if (_modules[i] != null)
                action(_modules[i]);
    }

    private void OnDrawGizmosSelected()
    {
        if (!TryGetComponent<Collider2D>(out Collider2D playerCollider)) return;

        // Mirrors the check positions in CheckGrounded and CheckWall, colouring them by the flags
        // from the last physics step.
        Vector2 groundCheckPosition = new Vector2(transform.position.x, transform.position.y) - new Vector2(0f, playerCollider.bounds.extents.y);
        Gizmos.color = _isGrounded ? Color.green : Color.red;
        Gizmos.DrawWireSphere(groundCheckPosition, groundCheckRadius);

        Vector2 wallCheckPosition = new Vector2(transform.position.x, transform.position.y) + Vector2.right * (Mathf.Sign(_moveInput) * playerCollider.bounds.extents.x);
        Gizmos.color = _isTouchingWall ? Color.yellow : Color.cyan;
        Gizmos.DrawWireSphere(wallCheckPosition, groundCheckRadius * 0.5f);
    }
}
