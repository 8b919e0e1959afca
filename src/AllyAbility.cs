/*
 * Makes a bot follow and defend another animal after SetAlly. Act works in priority order: a home
 * found through the trigger overrides everything, a non-ally does nothing, known enemies are
 * pruned of the dead and attacked, and otherwise a sphere sweep looks for active aggressive
 * animals and checks whether the ally is near. CheckItem and UncheckItem keep the enemy list in
 * step with the trigger collider.
 */
using System.Collections.Generic;
using UnityEngine;

public class AllyAbility : PassiveAbility
{
	public PlayerTriggerCollider triggerCollider;

	public bool isAlly;
    public bool iFuckedWithYou;

    public float allyDefenseRadius;
	public LayerMask allyDefenseMask;

	protected PathFindAbility pathFindAbility;
	protected PeacefulAbility peacefulAbility;
	protected AttackAbility attackAbility;

	protected Animal ally;
	protected List<AgressiveAbility> enemies;

	public bool willStayAtHome;

	public bool inHomeMode;
	public GameObject myHome;

	protected override void Awake()
	{
		base.Awake();
		enemies = new List<AgressiveAbility>();
	}

	protected override void Start()
	{
		base.Start();
		pathFindAbility = GetAbility<PathFindAbility>();
		peacefulAbility = GetAbility<PeacefulAbility>();
		attackAbility = GetAbility<AttackAbility>();
	}

	/// <summary>
	/// Runs Start again so ability references can be fetched on demand.
	/// </summary>
	public void ForceStart()
	{
		Start();
	}

	public override void Act()
	{
		base.Act();

		if (inHomeMode)
		{
			pathFindAbility.target = myHome.transform;
			return;
		}

		if (!isAlly)
		{
			return;
		}

		if (enemies.Count > 0)
		{
			// Iterates over a copy because UncheckItem removes from enemies during the loop.
			foreach (var enemy in enemies.ToArray())
			{
				if (enemy.GetAbility<Health>().Value <= 0)
				{
					UncheckItem(enemy.animal.gameObject);
				}
			}

			attackAbility.Act();
		}
		else
		{
			bool allyInRange = false;

			// The sphere of radius allyDefenseRadius starts at the bot and moves up by that same
			// radius.
			RaycastHit[] hits = Physics.SphereCastAll(animal.transform.position, allyDefenseRadius, Vector3.up, allyDefenseRadius, allyDefenseMask);

			foreach (var hit in hits)
			{
				Animal newAnimal = hit.collider.GetComponent<Animal>();
				if (newAnimal != null)
				{
					Health newAnimalHealth = newAnimal.GetAbility<Health>();
					AgressiveAbility agrAbility = newAnimal.GetAbility<AgressiveAbility>();

					if (agrAbility != null && agrAbility.isActiveAndEnabled)
					{
						if (newAnimalHealth != null)
						{
							if (newAnimalHealth.Value >= 0)
							{
								// When several aggressive animals are hit, the last one in hits
								// becomes the target.
								pathFindAbility.target = newAnimal.transform;
							}
						}
					}
					else if (newAnimal == ally)
					{
						allyInRange = true;
					}
				}
			}

			// This runs after the loop, so if the ally was not hit, following the ally replaces
			// any aggressive target chosen above.
			if (!allyInRange)
			{
				pathFindAbility.target = ally.transform;
			}
		}
	}

	public override bool CheckItem(GameObject item)
	{
		if (willStayAtHome && item.CompareTag("Home"))
		{
			inHomeMode = true;
			myHome = item;
			return true;
		}

		Animal animal = item.GetComponent<Animal>();
		if (animal != null)
		{
			AgressiveAbility agrAbility = animal.GetAbility<AgressiveAbility>();
			if (agrAbility != null)
			{
				// Only aggressive animals that are currently hostile and alive become enemies.
				if (agrAbility.activated && animal.GetAbility<Health>().Value > 0)
				{
					enemies.Add(agrAbility);
				}
			}
		}

		return base.CheckItem(item);
	}

	public override void UncheckItem(GameObject item)
	{
		Animal animal = item.GetComponent<Animal>();
		if (animal != null)
		{
			AgressiveAbility agrAbility = animal.GetAbility<AgressiveAbility>();
			if (agrAbility != null)
			{
				enemies.Remove(agrAbility);
			}
		}

		base.UncheckItem(item);
	}

	public virtual void SetAlly(Animal animal)
	{
		// Does nothing in the menu. BotManager.Instance must exist.
		if (!inMenu)
		{
            BotManager.Instance.bots.Remove((this.animal as Bot));

            // Peaceful behaviour stays off while this bot is an ally, and the bot has just left
            // BotManager's bots.
            peacefulAbility.AddDeactivator(this);
			isAlly = true;
			ally = animal;
			this.animal.side = Animal.Side.Ally;

            pathFindAbility.target = ally.transform;
			triggerCollider.itemCheckers.Add(this);
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		if (ally != null)
		{
			// Keeps the ally's GetAllysAbility list free of destroyed allies.
			ally.GetAbility<GetAllysAbility>().allies.Remove(this);
		}
	}
}
