/*
 * Turns an animal hostile to the player: while calm, Act checks whether the player is close and
 * awake, and once hostile the animal chases the player until the player leaves a wider circle
 * around where the chase began. While hostile it registers with the trigger collider so CheckItem
 * and UncheckItem track animals inside it, and AttackAbility acts only while that set is
 * non-empty.
 */
using System.Collections.Generic;
using UnityEngine;

public class AgressiveAbility : PassiveAbility
{
	public PlayerTriggerCollider triggerCollider;

	public float agressiveRadius = 20;
	public float letItGoRadius = 30;
	private float agressiveRadiusSquared;
	private float letItGoRadiusSquared;

	private Transform player;
	private PeacefulAbility peaceful;
	private PathFindAbility pathFinder;
	private AttackAbility attackAbility;
	private SleepAbility playerSleepAbility;

	public bool activated;
	private Vector3 agressiveStartPos;

	private List<Animal> otherAnimals;

	protected override void Start()
	{
		base.Start();

		playerSleepAbility = Player.Instance.GetAbility<SleepAbility>();

		// Squared radii let Act compare sqrMagnitude without a square root; defaults 20 and 30
		// give 400 and 900.
		agressiveRadiusSquared = agressiveRadius * agressiveRadius;
		letItGoRadiusSquared = letItGoRadius * letItGoRadius;

		otherAnimals = new List<Animal>();
		player = Player.Instance.transform;
		peaceful = GetAbility<PeacefulAbility>();
		pathFinder = GetAbility<PathFindAbility>();
		attackAbility = GetAbility<AttackAbility>();

		pathFinder.needToLookAtTarget = true;
	}

	public override void Act()
	{
		base.Act();

		if (!activated)
		{
			Vector3 distance = animal.transform.position - player.position;
			float distanceSquared = distance.sqrMagnitude;

			// Hostility starts only when no activator keeps the player's SleepAbility on.
			if (playerSleepAbility.GetActivatorsCount() < 1 && distanceSquared < agressiveRadiusSquared)
			{
				activated = true;
				agressiveStartPos = animal.transform.position;

				if (peaceful != null)
				{
					peaceful.AddDeactivator(this);
				}

				pathFinder.target = player;
				triggerCollider.itemCheckers.Add(this);
			}
		}
		else
		{
			// Measured from agressiveStartPos, not the animal's current position, so following the
			// player far does not by itself end hostility.
			Vector3 distance = agressiveStartPos - player.position;
			float distanceSquared = distance.sqrMagnitude;

			if (distanceSquared > letItGoRadiusSquared)
			{
				activated = false;
				if (peaceful != null)
				{
					peaceful.RemoveDeactivator(this);
				}

				pathFinder.target = animal.transform;
				triggerCollider.itemCheckers.Remove(this);
				// Cleared here because this ability is no longer registered with the trigger and
				// gets no further UncheckItem calls.
				otherAnimals.Clear();
			}
		}

		if (activated && otherAnimals.Count > 0)
		{
			attackAbility.Act();
		}
	}

	public override bool CheckItem(GameObject item)
	{
		Animal animal = item.GetComponent<Animal>();
		if (animal != null)
		{
			otherAnimals.Add(animal);
		}

		return base.CheckItem(item);
	}

	public override void UncheckItem(GameObject item)
	{
		Animal animal = item.GetComponent<Animal>();
		if (animal != null)
		{
			otherAnimals.Remove(animal);
		}

		base.UncheckItem(item);
	}
}
