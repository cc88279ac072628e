/*
 * Holds the latest player input in public fields that the character controller polls. Input System
 * messages (On*) forward to the *Input setters, which ignore changes while the time scale isn't 1
 * or character controls are disabled. Blocked inputs keep their last value rather than resetting.
 * Menu, pause and UI actions call scene objects and GameManager directly.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using Cinemachine;
using PlatformerCharacter;

namespace StarterAssets
{
	public class StarterAssetsInputs : MonoBehaviour
	{
		[Header("Character Input Values")]
		public Vector2 move;
		public Vector2 look;
		/// <summary>
		/// The controller clears this itself once it uses it, so one press triggers one jump.
		/// </summary>
		public bool jump;
		/// <summary>
		/// Read by the controller as a blend factor between moveSpeed and sprintSpeed.
		/// </summary>
		public float sprint;
		public bool roll;
		public bool attack1;
		public bool attack2;
		public bool interact;
		/// <summary>
		/// Values above 0.1 count as the parachute being held.
		/// </summary>
		public float parachute;
		public float rightStick;

		[Header("Movement Settings")]
		public bool analogMovement = false;
		/// <summary>
		/// Blocks gameplay inputs but not look, start or the stick-press actions.
		/// </summary>
		public bool characterControlsDisabled = false;

		[Header("Mouse Cursor Settings")]
		public bool cursorLocked = true;
		public bool cursorInputForLook = true;

        #region Input

        public void OnMove(InputValue value)
		{
			MoveInput(value.Get<Vector2>());
		}

		public void OnLook(InputValue value)
		{
			if(cursorInputForLook)
			{
				LookInput(value.Get<Vector2>());
			}
		}

		public void OnJump(InputValue value)
		{
			JumpInput(value.isPressed);
		}

		public void OnSprint(InputValue value)
		{
			SprintInput(value.Get<float>());
		}

		public void OnRoll(InputValue value)
		{
			RollInput(value.isPressed);
		}

		public void OnAttack1(InputValue value)
		{
			Attack1Input(value.isPressed);
		}

		public void OnAttack2(InputValue value)
		{
			Attack2Input(value.isPressed);
		}

		public void OnInteract(InputValue value)
		{
			InteractInput(value.isPressed);
		}

		public void OnParachute(InputValue value)
		{
			ParachuteInput(value.Get<float>());
		}

		public void OnStart(InputValue value) { StartInput(); }
		public void OnSelect(InputValue value) { SelectInput(); }
		public void OnRightStickPress(InputValue value) { RightStickPressInput(); }

		public void OnLeftStickPress(InputValue value) { OnLeftStickPressInput(); }

		public void OnTakeScreenshot() 
		{
			// FindObjectOfType searches the scene on every call and needs a Menu in it.
			FindObjectOfType<Menu>().TakeScreenshot();
		}

		#endregion

		#region Methods
		public void MoveInput(Vector2 newMoveDirection)
		{
			if (IsNotPaused() && !characterControlsDisabled)
				move = newMoveDirection;
		}

		public void LookInput(Vector2 newLookDirection)
		{
			if(IsNotPaused())
				look = newLookDirection;
		}

		public void JumpInput(bool newJumpState)
		{
			if (IsNotPaused() && !characterControlsDisabled)
				jump = newJumpState;
		}

		public void SprintInput(float newSprintState)
		{
			if (IsNotPaused() && !characterControlsDisabled)
				sprint = newSprintState;
		}

		public void Attack1Input(bool newAttack1State)
        {
			if (IsNotPaused() && !characterControlsDisabled)
				attack1 = newAttack1State;
        }

		public void Attack2Input(bool newAttack2State)
		{
			if (IsNotPaused() && !characterControlsDisabled)
				attack2 = newAttack2State;
		}

		public void RollInput(bool newRollState)
        {
			if (IsNotPaused() && !characterControlsDisabled)
				roll = newRollState;
        }

		public void InteractInput(bool newInteractState)
		{
			if(IsNotPaused() && !characterControlsDisabled)
            {
				interact = newInteractState;
				return;
            }
			// While paused or with controls disabled, an interact event goes to Menu.Back instead.
			FindObjectOfType<Menu>().Back();

		}

		public void ParachuteInput(float newParachuteValue)
		{
			if (IsNotPaused() && !characterControlsDisabled)
				parachute = newParachuteValue;
		}

		public void StartInput()
		{
			// Has no pause check, so the same button can also unpause.
			GameManager.Instance.PauseUnpause();
		}

		public void SelectInput()
		{
		}

		public void RightStickPressInput()
        {
			if (IsNotPaused())
				FindObjectOfType<SniperLaser>().AskForLaser();
        }

		public void OnLeftStickPressInput()
        {
			if (IsNotPaused())
				GameManager.Instance.RevealUI();
		}
		#endregion

		private void OnApplicationFocus(bool hasFocus)
		{
			// Runs on every focus change, gained or lost, and reapplies the configured lock state.
			SetCursorState(cursorLocked);
		}

		private void SetCursorState(bool newState)
		{
			Cursor.lockState = newState ? CursorLockMode.Locked : CursorLockMode.None;
		}

		private bool IsNotPaused()
        {
			// Uses exact equality, so any slow-motion time scale blocks input as well.
			return Time.timeScale == 1;
        }
	}
}
