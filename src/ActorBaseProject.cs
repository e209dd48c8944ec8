using UnityEngine;

/// <summary>
/// Base of the game's actors (garden items, the mower): health, damage and death.
/// </summary>
public abstract class ActorBaseProject : MonoBehaviour
{
	/// <summary>
	/// Damage types that get special treatment. Neither 0 (an item not yet damaged) nor the ints
	/// that GameDefines.DamageTypeUtil gives (3 none, 4 mower body, 5 tail, 6 blade) is among them.
	/// </summary>
	public enum EDamageType
	{
		RANDOM_EXPLOSION = 7,
	}

	private float _health;
	private float _healthMax;

	public virtual float _pHealth
	{
		get { return _health; }
		set { _health = value; }
	}

	public float _pHealthMax
	{
		get { return _healthMax; }
		set { _healthMax = value; }
	}

	protected virtual void Awake()
	{
	}

	protected virtual void OnDestroy()
	{
	}

	/// <summary>
	/// Lowers health by amount, then reports it through OnDamage, and OnDeath once health is gone.
	/// </summary>
	public void TakeDamage(float amount, Vector3 pos, Vector3 normal, int damagerActorId, bool isForced, int damageType)
	{
		// Through the virtual setter, so a subclass sees the change.
		_pHealth -= amount;
		OnDamage(amount, pos, normal, damagerActorId, damageType);
		if (_pHealth <= 0f)
		{
			OnDeath();
		}
	}

	/// <summary>
	/// Called by TakeDamage after health has been lowered.
	/// </summary>
	protected virtual void OnDamage(float amount, Vector3 pos, Vector3 normal, int damagerActorId, int damageType)
	{
	}

	/// <summary>
	/// Called by TakeDamage when health reaches zero.
	/// </summary>
	protected virtual void OnDeath()
	{
	}

	/// <summary>
	/// Gives the actor back to whatever supplied it.
	/// </summary>
	public abstract void ReturnActor();

	protected abstract void UpdateLookAtPos();
}
