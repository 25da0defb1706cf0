/*
 * Turns a soldier's input into gun use and CharacterController motion. For a player, Update reads
 * either the named Unity input axes and buttons or the per-player JoypadConfig bindings into the
 * public input fields. FixedUpdate passes the trigger state to the held gun. PerformMotion runs
 * per frame with Time.deltaTime under Globals.me.slowmo, or per physics step otherwise, blending
 * SoldierAnim parameters, applying jumps, gravity and jetpack thrust, then moving the controller.
 */
using UnityEngine;
using System;

public class Controller : MonoBehaviour {
	// change this class to completely re-write controller input handling
	
	
	public const float m_WalkSpeed = 30;
	public const float m_CrouchSpeed = 10;
	public const float m_SprintSpeed = 45;
	public const float m_JumpSpeed = 80;
	
	/// <summary>
	/// Seconds for a SoldierAnim blend to go fully between 0 and 1: each step adds or removes step
	/// time divided by the duration.
	/// </summary>
	public const float m_WalkDur = 0.2f;
	public const float m_CrouchDur = 0.2f;
	public const float m_SprintDur = 0.2f;
	public const float m_AirDur = 0.2f;
	
	public const float m_StickToGroundForce = 10;
	public const float m_GravityMultiplier = 0.2f;
	
	[HideInInspector]
	public bool m_Jump;
	private bool m_noJet;
	[HideInInspector]
	public Vector2 m_Input;
	private CharacterController m_CharacterController;
	
	[HideInInspector]
	public bool m_Crouch;
	[HideInInspector]
	public bool m_Sprint;
	[HideInInspector]
	public bool m_Jetpack;
	[HideInInspector]
	public bool m_Reload;
	[HideInInspector]
	public bool m_Drop;
	
	private float speed;
	
	[HideInInspector]
	public bool trigger;
	[HideInInspector]
	public bool triggerSec;
	
	public static bool anyDialogs;
	
	private Soldier soldier;
	private AIController ai;
	private Transform body;
	private Vector3 m_MoveDir = Vector3.zero;
	private SoldierAnim anim;
	private SoldierDeath death;
	
	public Transform gunHolderTr;
	private GunHolder gunholder;
	public Jetpack jetpack;
	
	private Transform sprintPrt;
	private ParticleSystem.EmissionModule sprintPrtEm;
	private bool oweJump;
	private Vector3 colliderBase;
	private float tillGround;
	
	/// <summary>
	/// Marks that this step started an automatic sprint jump, so the grounded branch does not
	/// overwrite its upward velocity.
	/// </summary>
	private bool sprintJumped;
	
	[HideInInspector]
	public bool standardControls;
	
	
	
	private void Awake() {
		soldier = GetComponent<Soldier>();
		ai = GetComponent<AIController>();
		body = transform.Find("body");
		anim = body.GetComponent<SoldierAnim>();
		m_CharacterController = GetComponent<CharacterController>();
		death = body.GetComponent<SoldierDeath>();
		
		gunholder = gunHolderTr.GetComponent<GunHolder>();
		
		ResetInput();
		m_MoveDir = Vector3.zero;
		
		sprintPrt = transform.Find("sprint");
		sprintPrtEm = sprintPrt.GetComponentInChildren<ParticleSystem>().emission;
	}
	
	private void Start() {
		// Offset down by half the capsule's straight section; with height 4 and radius 1 it is (4
		// - 2) * 0.5 = 1 unit, the origin height of the forward obstacle ray.
		colliderBase = Vector3.down * ( (m_CharacterController.height - m_CharacterController.radius * 2) * 0.5f );
		// Ray length from the transform to the capsule's bottom plus a 3.5 margin; with height 4
		// and center.y 0 it is 2 + 3.5 = 5.5.
		tillGround = m_CharacterController.height * 0.5f - m_CharacterController.center.y + 3.5f;
		standardControls = !Globals.is2D;
	}
	
	public void PrepareControls() {
		standardControls = soldier.playerInd == 0 && MainMenu.playP1controls;
	}

	
	private void Update() {
		// Stops the sprint particles and drops any owed jump, so motion does not resume with an
		// automatic jump.
		if (Globals.paused || death.fallenApart) {sprintPrtEm.enabled = false; oweJump = false; return;}
		
		if (soldier.isPlayer) GetInput();
		
		// Under slowmo motion runs here and FixedUpdate skips it, so it happens once per tick of
		// the chosen clock.
		if (Globals.me.slowmo) {
			PerformMotion(Time.deltaTime);
		}
		
		sprintPrtEm.enabled = m_Sprint && m_CharacterController.isGrounded && m_Input.y > 0;
		
		
		if (gunholder.gun && gunholder.switchPhase <= 0) {
			// A reload starts only with a nonzero clip count and no reload in progress, by setting
			// reloadDelta from 0 to 1.
			if (m_Reload && gunholder.gun.canReload && gunholder.gun.clips != 0 && soldier.anim.reloadDelta == 0) 
				soldier.anim.reloadDelta = 1;
			
			if (m_Drop) gunholder.DeleteCurrent(true);
		}
	}
	
	
	private void FixedUpdate() {
		if (Globals.paused || death.fallenApart) {return;}
		
		if (gunholder.gun && gunholder.switchPhase <= 0) {
			gunholder.gun.triggerSec = triggerSec;
			if (trigger) {
				if ( gunholder.gun.Fire(true) ) 
					anim.kickback = .001f;
			}
			else 
				gunholder.gun.Fire(false);
		}
		
		if (!Globals.me.slowmo) {
			PerformMotion(Time.fixedDeltaTime);
		}
	}
	
	
	/// <summary>
	/// Per-step changes are multiplied by deltatime / Time.fixedDeltaTime, so per-second rates
	/// match whether this runs per frame or per physics step.
	/// </summary>
	private void PerformMotion(float deltatime) {
		if (Globals.paused || death.fallenApart) {return;}
		
		Vector3 inp = Vector3.zero;
		if (!Globals.is2D) {
			inp = transform.forward * m_Input.y + transform.right * m_Input.x;
		}
		else {
			inp = Vector3.right * m_Input.x;
			if (m_Input.y > .5f) m_Jump = true; 
		}
		
		float input_mag = inp.magnitude;
		if (input_mag > 0.01f) sprintPrt.forward = inp;
		
		{
			// walkTowards moves 0.2 per fixed step toward -1 for backward, 1 for forward or 0 for
			// no input, so going from 0 to 1 takes five fixed steps.
			float changeRate = m_WalkDur * deltatime / Time.fixedDeltaTime;
			
			if (!Globals.is2D) {
				if (m_Input.y < 0) anim.walkTowards = Mathf.MoveTowards(anim.walkTowards, -1, changeRate);
				else if (m_Input != Vector2.zero) anim.walkTowards = Mathf.MoveTowards(anim.walkTowards, 1, changeRate);
				else anim.walkTowards = Mathf.MoveTowards(anim.walkTowards, 0, changeRate);
			}
			else {
				bool facingRight = anim.shoulderstr.forward.x > 0;
				if ( (m_Input.x < 0 && facingRight) || (m_Input.x > 0 && !facingRight) ) anim.walkTowards = Mathf.MoveTowards(anim.walkTowards, -1, changeRate);
				else if (m_Input.x != 0 ) anim.walkTowards = Mathf.MoveTowards(anim.walkTowards, 1, changeRate);
				else anim.walkTowards = Mathf.MoveTowards(anim.walkTowards, 0, changeRate);
			}
			sprintJumped = false;
			// Sprinting cancels crouch. While a ray still finds ground (the block layer) a jump is owed;
			// the first frame the ground is lost, such as running off a ledge, pays it as an
			// automatic jump.
			if (m_Sprint) {
				m_Crouch = false;
				bool hitground = Physics.Raycast(transform.position, Vector3.down, tillGround, 1 << Globals.blockLayer);
				if (hitground) {
					oweJump = true;
					// A player sprinting into a block-layer obstacle at foot height jumps it
					// automatically.
					if ( soldier.isPlayer && Physics.Raycast(transform.position + colliderBase, transform.forward, m_CharacterController.radius + 1, 1 << Globals.blockLayer)) {
						m_Jump = true;
					}
				}
				else 
				if (oweJump) {
					m_MoveDir.y = m_JumpSpeed;
					sprintJumped = true;
					oweJump = false;
				}
			}
			else
				oweJump = false;
			
			if (m_Crouch && m_CharacterController.isGrounded) anim.crouching = Mathf.Min(anim.crouching + deltatime / m_CrouchDur, 1);
			else anim.crouching = Mathf.Max(anim.crouching - deltatime / m_CrouchDur, 0);
			
			if (m_Sprint && m_CharacterController.isGrounded && m_Input.y > 0) anim.sprinting = Mathf.Min(anim.sprinting + deltatime / m_SprintDur, 1);
			else anim.sprinting = Mathf.Max(anim.sprinting - deltatime / m_SprintDur, 0);
			
			if (input_mag > 0) anim.walkBlend = Mathf.Min(anim.walkBlend + deltatime / m_WalkDur, 1);
			else anim.walkBlend = Mathf.Max(anim.walkBlend - deltatime / m_WalkDur, 0);
			
			// Speed blends walk toward crouch by the crouch blend, then toward sprint by the
			// sprint blend; crouching 0.5 and sprinting 0 give 20, and sprinting 1 gives 45
			// whatever the crouch.
			speed = Mathf.Lerp(m_WalkSpeed, m_CrouchSpeed, anim.crouching);
			speed = Mathf.Lerp(speed, m_SprintSpeed, anim.sprinting);
			m_MoveDir.x = inp.x * speed;
			m_MoveDir.z = inp.z * speed;
			
			if (m_CharacterController.isGrounded) {
				if (!sprintJumped) {
					// The stick-to-ground velocity is skipped only when the jetpack is requested,
					// present and fuelled, letting thrust lift off.
					if (!m_Jetpack || !jetpack || jetpack.fuel <= 0) {
						// Apply the gravity constantly (as to not slow down the character controller).
						m_MoveDir.y = -m_StickToGroundForce;
					}
				
					// A ground jump sets m_noJet so holding that same press in the air does not
					// start the jetpack.
					if (m_Jump) {
						m_MoveDir.y = m_JumpSpeed;
						m_noJet = true;
					}
					else
						m_noJet = false;
				}
				
				anim.airBlend = Mathf.Max(anim.airBlend - deltatime / m_AirDur, 0);
				
				// A crouching player stops along any axis where the next step would leave the
				// block-layer ground, so crouching never walks off a ledge.
				if (soldier.isPlayer && anim.crouching > 0) {
					if ( !Physics.Raycast(transform.position + m_MoveDir.x * deltatime * Vector3.right, Vector3.down, tillGround, 1 << Globals.blockLayer) ) 
						m_MoveDir.x = 0;
					if ( !Globals.is2D && !Physics.Raycast(transform.position + m_MoveDir.z * deltatime * Vector3.forward, Vector3.down, tillGround, 1 << Globals.blockLayer) ) 
						m_MoveDir.z = 0;
				}
			}
			else {
				if (!m_Jump) {
					m_noJet = false;
					m_Jetpack = false;
				}
				// The jetpack turns on only from a fresh press in the air and only when no
				// AIController component is attached; releasing jump clears both flags.
				if (m_Jump && !m_noJet && !ai) m_Jetpack = true;
				// Apply the gravity constantly (as to not slow down the character controller).
				m_MoveDir += Physics.gravity * m_GravityMultiplier * deltatime / Time.fixedDeltaTime;
				
				anim.airBlend = Mathf.Min(anim.airBlend + deltatime / m_AirDur, 1);
			}
		}
		
		if (jetpack) {
			m_MoveDir += jetpack.Propell(m_Jetpack, m_CharacterController, deltatime) * deltatime / Time.fixedDeltaTime;
		}
		m_CharacterController.Move(m_MoveDir * deltatime);
	}
	
    private void GetInput() {
        // Read input
		
		float h = 0; // Horizontal
		float v = 0; // Vertical
		
		// Reload and drop use the press-frame reads so each press acts once; the triggers are off
		// while any dialog is open.
		if (standardControls) {
	        h = Input.GetAxis("Horizontal");
	        v = Input.GetAxis("Vertical");
			m_Jump = Input.GetButton("Jump");
			m_Crouch = Input.GetButton("Crouch");
			m_Sprint = Input.GetButton("Sprint");
			m_Reload = Input.GetButtonDown("Reload");
			m_Drop = Input.GetButtonDown("Drop");
			
			anyDialogs = Globals.AreDialogsOpen();
			trigger = !anyDialogs && Input.GetButton("Fire");
			if (!Globals.is2D) triggerSec = !anyDialogs && Input.GetButton("View Mode");
			
			// Switching is blocked while the gun's scope is zooming; wheel motion and alternate
			// buttons add into one value whose sign picks the previous or next slot, at most one
			// change per frame.
			if ( !gunholder.gun || !gunholder.gun.scope || !gunholder.gun.scope.zooming) {
				float sca = Input.GetAxis("Mouse ScrollWheel");
				if (Input.GetButtonDown("Wheel Alt Up")) sca += 1;
				if (Input.GetButtonDown("Wheel Alt Down")) sca -= 1;
				
				if (sca < 0) gunholder.Change(-1, true); 
				else
				if (sca > 0) gunholder.Change(1, true);
			}
		}
		else {
			// changed input
			int p = soldier.playerInd;
			
			// Button slots per player are 0 fire, 1 jump, 2 crouch, 3 sprint, 4 reload, 5
			// previous, 6 next and 7 drop; axes are multiplied by their flip values.
			h = Input.GetAxisRaw(JoypadConfig.axis[p][0]) * JoypadConfig.axisFlip[p][0];
			v = Input.GetAxisRaw(JoypadConfig.axis[p][1]) * JoypadConfig.axisFlip[p][1];
			m_Jump = Input.GetKey(JoypadConfig.btn[p][1]);
			m_Crouch = Input.GetKey(JoypadConfig.btn[p][2]);
			m_Sprint = Input.GetKey(JoypadConfig.btn[p][3]);
			m_Reload = Input.GetKeyDown(JoypadConfig.btn[p][4]);
			m_Drop = Input.GetKeyDown(JoypadConfig.btn[p][7]);
			
			anyDialogs = Globals.AreDialogsOpen();
			trigger = !anyDialogs && Input.GetKey(JoypadConfig.btn[p][0]);
			
			if ( !gunholder.gun || !gunholder.gun.scope || !gunholder.gun.scope.zooming) {
				float sca = 0;
				if (Input.GetKeyDown(JoypadConfig.btn[p][5])) sca -= 1;
				if (Input.GetKeyDown(JoypadConfig.btn[p][6])) sca += 1;
				
				if (sca < 0) gunholder.Change(-1, true); 
				else
				if (sca > 0) gunholder.Change(1, true);
			}
		}
		
		// pass all parameters to the character control script
		m_Input = new Vector2(h, v);
		
		// normalize input if it exceeds 1 in combined length:
		if (m_Input.sqrMagnitude > 1) {
			// Input (1, 1) has length about 1.41 and becomes about (0.71, 0.71), so diagonal
			// movement is not faster.
			m_Input.Normalize();
		}
	}
	
	
	public void ResetInput() {
        m_Jump = false;
		m_Crouch = false;
		m_Sprint = false;
		m_Jetpack = false;
		trigger = false;
		triggerSec = false;
		oweJump = false;
		m_Input = Vector2.zero;
	}
}
