namespace GameDefines
{
	/// <summary>
	/// Particle effects the particles facade can emit. NULL emits nothing; names are also the
	/// strings garden item effects use (GlobalDefines.GetParticlesTypeFromString).
	/// </summary>
	public enum EParticlesType
	{
		NULL
	}
}
