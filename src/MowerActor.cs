using UnityEngine;

/// <summary>
/// The mower as an actor (on the base prefab): health, shields and impact multipliers, and the
/// pickup collection and magnet state that boosts switch on.
/// </summary>
public class MowerActor : ActorBaseProject
{
	public float _pHealthNormalised
	{
		get { return _pHealth / _pHealthMax; }
	}

	public float _pMowerShieldLevel
	{
		get { throw new System.NotImplementedException(); }
		set { throw new System.NotImplementedException(); }
	}

	public float _pMowerImpactMultiplier
	{
		get { throw new System.NotImplementedException(); }
		set { throw new System.NotImplementedException(); }
	}

	public float _pTailShieldLevel
	{
		get { throw new System.NotImplementedException(); }
		set { throw new System.NotImplementedException(); }
	}

	public float _pTailImpactMultiplier
	{
		get { throw new System.NotImplementedException(); }
		set { throw new System.NotImplementedException(); }
	}

	public float _pBladeImpactMultiplier
	{
		get { throw new System.NotImplementedException(); }
		set { throw new System.NotImplementedException(); }
	}

	public bool _pIsCollecting
	{
		get { throw new System.NotImplementedException(); }
	}

	public float _pCollectionRadius
	{
		get { throw new System.NotImplementedException(); }
		set { throw new System.NotImplementedException(); }
	}

	public bool _pIsAttracting
	{
		get { throw new System.NotImplementedException(); }
	}

	public float _pAttractionRadius
	{
		get { throw new System.NotImplementedException(); }
	}

	public float _pAttractionForce
	{
		get { throw new System.NotImplementedException(); }
	}

	public float _pMagnetRadius
	{
		get { throw new System.NotImplementedException(); }
		set { throw new System.NotImplementedException(); }
	}

	public float _pMagnetForce
	{
		get { throw new System.NotImplementedException(); }
		set { throw new System.NotImplementedException(); }
	}

	public void Reset()
	{
		throw new System.NotImplementedException();
	}

	public void OnSetGameplayActive(bool isActive)
	{
		throw new System.NotImplementedException();
	}

	/// <summary>
	/// Called after the mower config has been pushed to the mower's parts.
	/// </summary>
	public void OnMowerConfigured()
	{
		throw new System.NotImplementedException();
	}

	/// <summary>
	/// Returns what is left of a tail collision impulse after the tail shields.
	/// </summary>
	public float ApplyTailShields(float impulse)
	{
		throw new System.NotImplementedException();
	}

	public override void ReturnActor()
	{
		throw new System.NotImplementedException();
	}

	protected override void UpdateLookAtPos()
	{
		throw new System.NotImplementedException();
	}
}
