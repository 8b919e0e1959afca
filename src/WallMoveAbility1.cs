/*
 * Climbing movement that holds the animal to surfaces in raycastMask with gravity off. Each Update
 * takes all three movement axes from input, Move drains endurance and chooses a surface ahead,
 * below or found by sweeping, and LerpRotate aligns the body to it and toggles a fall button on
 * steep faces. FallOff turns gravity on until any collision contact ends the fall in
 * OnCollisionStay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;

public class WallMoveAbility1 : MoveAbility
{
	public LayerMask raycastMask;
	public float raycastLength = 1;
	public float animalRadius = 0.01f;

	public float enduranceDecrease = 1f;
	public GameObject buttonFall;
	public float fallOffButtonShowAngle = 45;

	Endurance endurance;

	bool falling;
	Coroutine fallCoroutine;

	protected override void Start()
	{
		base.Start();
		endurance = GetAbility<Endurance>();
	}

	protected override void UpdateState()
	{
		base.UpdateState();

		animal.rb.useGravity = !active;
	}

	protected override void Update()
	{
		base.Update();

		// The z of moveDirection comes from the "Height" axis.
		moveDirection = new Vector3(CrossPlatformInputManager.GetAxis("Horizontal"), CrossPlatformInputManager.GetAxis("Vertical"), CrossPlatformInputManager.GetAxis("Height"));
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

		Ray downwardRay = new Ray(transform.position, transform.up * -1);
		RaycastHit downwardCheck;
		bool downwardHit = Physics.Raycast(downwardRay, out downwardCheck, raycastLength, raycastMask);


		// The ray ahead in the direction of travel is checked first, so a wall in front takes
		// precedence over the surface below.
		Vector3 checkDirection = transform.forward * (moveDirection.y < 0 ? -1 : 1);
		Ray sideRay = new Ray(transform.position, checkDirection);
		RaycastHit sideCheck;
		bool sideHit = Physics.Raycast(sideRay, out sideCheck, raycastLength, raycastMask, QueryTriggerInteraction.Ignore);

		if (sideHit)
		{
			LerpRotate(sideCheck);
		}
		else if (downwardHit)
		{
			LerpRotate(downwardCheck);
		}
		else
		{
			SideRaycasts(moveDirection.y < 0 ? -1 : 1);
		}
	}

	private void SideRaycasts(float direction)
	{
		RaycastHit check = new RaycastHit();

		Ray downwardRay = new Ray(transform.position, transform.up * -1);

		float angleLength = raycastLength;

		// Each pass tilts the ray in 0.2 steps from straight down toward the side opposite
		// direction, growing the length by 4×animalRadius while it is below 1; no pass runs if
		// raycastLength is 1 or more.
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
		else if (Physics.SphereCast(downwardRay, 100, out check, 100, raycastMask))
		{
			LerpRotate(check);
		}
	}

	private void LerpRotate(RaycastHit raycastHit)
	{
		Vector3 up = Vector3.Lerp(animal.transform.up, raycastHit.normal, Time.deltaTime * 8);

		Vector3 showDirection = Vector3.Lerp(transform.forward, Vector3.Cross(transform.right, raycastHit.normal), Time.deltaTime * 12);

		animal.transform.LookAt(animal.transform.position + showDirection, up);

		if (raycastHit.distance > animalRadius)
		{
			animal.transform.position = Vector3.Lerp(animal.transform.position, animal.transform.position - animal.transform.up * animalRadius, Time.deltaTime * 30);
		}

		if (buttonFall != null)
		{
			float buttonStepAngle = Vector3.Angle(raycastHit.normal, Vector3.up);
			// A vertical wall is 90° from world up, above the default 45, so the button appears;
			// gravity is left unchanged here.
			if (buttonStepAngle > fallOffButtonShowAngle)
			{
				buttonFall.SetActive(true);
			}
			else
			{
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

	void OnCollisionStay(Collision col)
	{
		// Runs on each physics step with any contact, so touching anything ends a fall and
		// switches gravity off.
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

		while (falling)
		{
			animal.transform.eulerAngles = animal.transform.eulerAngles.YZ();

			yield return 0;
		}

		animal.rb.useGravity = false;

	}

}
