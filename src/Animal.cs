/*
 * Base component for creatures: collects its child Ability components, indexes them by type and
 * estimates a size from renderer bounds when none is set. OnValidate fills the list in the editor,
 * and Awake fills it at runtime if it is empty and then builds the dictionary that both GetAbility
 * overloads read, so lookups need Awake to have run.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Animal : MonoBehaviour
{
	public enum Side
	{
		Ally, 
		Neutral,
		Enemie
	}

	public Side side;

	[HideInInspector]
	public List<Ability> abilities;

	public AudioSource audioSource;
	public float size;

	protected Dictionary<System.Type, Ability> abilitiesDictionary;
	public Animator animator;
	public GameObject mapMark;

	[HideInInspector]
	public Rigidbody rb;


	void OnValidate()
	{
		abilities = new List<Ability>(GetComponentsInChildren<Ability>());

		foreach (var ability in abilities)
		{
			ability.animal = this;
		}
	}

	protected void Awake()
	{
		if (abilities == null)
		{
			OnValidate();
		}

		abilitiesDictionary = new Dictionary<System.Type, Ability>();
		foreach (var ability in abilities)
		{
			// Only the first ability of each exact runtime type is indexed.
			if (!abilitiesDictionary.ContainsKey(ability.GetType()))
			{
				abilitiesDictionary.Add(ability.GetType(), ability);
			}
		}

		animator = GetComponentInChildren<Animator>();
		if (audioSource == null)
		{
			audioSource = GetComponentInChildren<AudioSource>();
		}

		rb = GetComponent<Rigidbody>();
		Renderer[] rends = GetComponentsInChildren<Renderer>();
		// Each renderer adds its bounds volume times its mean local scale, and the total is scaled
		// by the animator's x scale: bounds 1×2×1 at scale 1 give 2, and an animator scale of 0.5
		// makes the size 1.
		if (size == 0)
		{
			foreach (var rend in rends)
			{
				Vector3 rendSize = rend.bounds.size;
				Vector3 localScale = rend.transform.localScale;
				float localSizeSide = (localScale.x + localScale.y + localScale.z) / 3;
				float localSize = rendSize.x * rendSize.y * rendSize.z * (localSizeSide);
				size += localSize;
			}
			size *= animator.transform.localScale.x;
		}
	}

	public Ability GetAbility(System.Type type)
	{
		Ability t;
		if (abilitiesDictionary.TryGetValue(type, out t))
		{
			return t;
		}

		return null;
	}

	public T GetAbility<T>() where T : Ability
	{
		Ability t;
		if (abilitiesDictionary.TryGetValue(typeof(T), out t))
		{
			return t as T;
		}

		// Fallback for base types: GetAbility<MoveAbility>() on an animal with only a
		// WallMoveAbility misses the exact key, casts the list entry and caches it under
		// MoveAbility; a failed cast throws and is skipped.
		foreach (var ability in abilities)
		{
			try
			{
				T typedAbility = (T)ability;
				if (typedAbility != null)
				{
					abilitiesDictionary.Add(typeof(T), typedAbility);
					return typedAbility;
				}
			}
			catch (System.Exception)
			{

			}
		}

		return null;
	}

	protected virtual void Update()
	{
		if (mapMark != null)
		{
			mapMark.transform.position = transform.position.XZ(mapMark.transform.position);
			mapMark.transform.rotation = transform.rotation;
		}
	}

	public void GetSize()
	{
		// Runs only while size is still 0, and sums bounds diagonals instead of volumes.
		if (size == 0)
		{
			Renderer[] rends = GetComponentsInChildren<Renderer>();
			foreach (var rend in rends)
			{
				size += rend.bounds.size.magnitude;
			}
			size *= animator.transform.localScale.x;
		}
	}

	protected virtual void OnDestroy()
	{
		Destroy(mapMark);
	}
}
