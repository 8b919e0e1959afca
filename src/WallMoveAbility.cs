/*
 * Climbing movement that keeps the animal on surfaces in raycastMask. Update reads the joystick
 * axes and checks for ground to land on, Move drains endurance and picks a surface to align to,
 * and LerpRotate turns the body toward that surface's normal and shows a fall button on steep
 * faces. FallOff starts a fall with gravity on that lasts until Update finds ground.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;

public class WallMoveAbility : MoveAbility
{
	public LayerMask raycastMask;
	public float raycastLength = 1;
	public float animalRadius = 0.01f;
	public LayerMask raycastLandingMask;

	public float enduranceDecrease = 1f;
	public GameObject buttonFall;
	public float fallOffButtonShowAngle = 45;
	public float raycastLengthForLandOn = 0.5f;
	Endurance endurance;

	[SerializeField] bool falling;
	Coroutine fallCoroutine;

	[SerializeField] bool isGrounded;



	protected override void Start()
	{
		base.Start();
		endurance = GetAbility<Endurance>();
	}

	protected override void UpdateState()
	{
		base.UpdateState();

		// Gravity is off while the ability is active, so the surface pull in LerpRotate holds the
		// animal instead.
		animal.rb.useGravity = !active;
	}

	protected override void Update()
	{
		base.Update();

		Vector3 input = new Vector3(CrossPlatformInputManager.GetAxis("Horizontal"), CrossPlatformInputManager.GetAxis("Vertical"), CrossPlatformInputManager.GetAxis("Height"));

		// Only x and y come from input; z keeps its previous value.
		moveDirection = new Vector3(input.x, input.y, moveDirection.z);

		Ray groundRay = new Ray(animal.transform.position + Vector3.up * 0.2f, -animal.transform.up);
		RaycastHit groundCheck;
		isGrounded = Physics.Raycast(groundRay, out groundCheck, raycastLengthForLandOn, raycastLandingMask);
		Debug.DrawRay(animal.transform.position + Vector3.up * 0.2f, -animal.transform.up * raycastLengthForLandOn);

		// Landing ends a fall, and StopFall also stops the fall coroutine.
		if (falling && isGrounded)
		{
			StopFall();
		}
	}

	protected override void Move()
	{
		base.Move();

		if (falling)
		{
			return;
		}

		if (endurance != null)
		{
			endurance.Value -= enduranceDecrease * refreshTime;
		}

		Ray mainRay = new Ray(transform.position, transform.up * -1);
		RaycastHit mainCheck;
		bool mainCheckHit = Physics.Raycast(mainRay, out mainCheck, raycastLength, raycastMask);


		// A surface ahead in the direction of travel wins over the one below, so the animal can
		// climb onto a wall it walks into.
		Vector3 checkDirection = transform.forward * (moveDirection.y < 0 ? -1 : 1);
		Ray sideRay = new Ray(transform.position, checkDirection);
		RaycastHit sideCheck;
		bool sideCheckHit = Physics.Raycast(sideRay, out sideCheck, raycastLength, raycastMask, QueryTriggerInteraction.Ignore);

		if (sideCheckHit)
		{
			LerpRotate(sideCheck);
		}
		else if (mainCheckHit)
		{
			LerpRotate(mainCheck);
		}
		else
		{
			// Neither ray hit, for example past an edge, so a sweep searches for the surface.
			SideRaycasts(moveDirection.y < 0 ? -1 : 1);
		}
	}

	private void SideRaycasts(float direction)
	{
		RaycastHit check = new RaycastHit();

		Ray downwardRay = new Ray(transform.position, transform.up * -1);

		float angleLength = raycastLength;

		// Each pass tilts the ray in 0.2 steps from straight down toward the side opposite
		// direction, then grows the length by 4×animalRadius while it is below 1. With
		// raycastLength 0.5 and animalRadius 0.01 that is about 13 passes; with raycastLength 1 or
		// more, no pass runs.
		while (angleLength < 1 && check.collider == null)
		{
			for (float i = 1; !Physics.Raycast(downwardRay, out check, angleLength, raycastMask) && i >= 0; i -= 0.2f)
			{
				Debug.DrawRay(downwardRay.origin, downwardRay.direction);
				downwardRay.direction = transform.up * -i + transform.forward * -direction * (1 - i);
			}
			angleLength += animalRadius * 4;
		}

		if (check.collider != null)
		{
			LerpRotate(check);
		}
		else if (Physics.SphereCast(downwardRay, 5, out check, 5, raycastMask))
		{
			LerpRotate(check);
		}
	}

	private void LerpRotate(RaycastHit raycastHit)
	{
		Vector3 up = Vector3.Lerp(animal.transform.up, raycastHit.normal, Time.deltaTime * 8);

		Vector3 showDirection = Vector3.Lerp(transform.forward, Vector3.Cross(transform.right, raycastHit.normal), Time.deltaTime * 12);

		animal.transform.LookAt(animal.transform.position + showDirection, up);

		// When it is farther than animalRadius from the surface, the body is moved down along its
		// own up axis to stay attached.
		if (raycastHit.distance > animalRadius)
		{
			animal.transform.position = Vector3.Lerp(animal.transform.position, animal.transform.position - animal.transform.up * animalRadius, Time.deltaTime * 30);
		}

		if (buttonFall != null)
		{
			float buttonStepAngle = Vector3.Angle(raycastHit.normal, Vector3.up);
			// A vertical wall's normal is 90° from world up, above the default 45, so the fall
			// button shows.
			if (buttonStepAngle > fallOffButtonShowAngle)
			{
				animal.rb.useGravity = false;
				buttonFall.SetActive(true);
			}
			else
			{
				// On gentle slopes gravity returns unless the landing ray already finds ground.
				if (!isGrounded)
				{
					animal.rb.useGravity = true;
				}

				buttonFall.SetActive(false);
			}
		}
	}

	public void FallOff()
	{
		if (!falling)
		{
			fallCoroutine = StartCoroutine(FallCoroutine());
		}
	}

	void StopFall()
	{
		falling = false;

		if (fallCoroutine != null)
		{
			StopCoroutine(fallCoroutine);
		}

		animal.rb.useGravity = false;
	}

	IEnumerator FallCoroutine()
	{
		buttonFall.SetActive(false);

		falling = true;

		animal.transform.Translate(Vector3.up * 0.1f);

		animal.transform.eulerAngles = animal.transform.eulerAngles.Y();

		animal.rb.useGravity = true;

		// StopFall, called from Update, clears falling and stops this coroutine once ground is
		// found.
		while (falling)
		{
			animal.transform.eulerAngles = animal.transform.eulerAngles.YZ();

			yield return 0;
		}

		StopFall();
	}

}
