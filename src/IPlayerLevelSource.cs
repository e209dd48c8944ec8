/// <summary>
/// Something that reports a player level and XP total for the resource bar's level display.
/// </summary>
public interface IPlayerLevelSource
{
	int _pPlayerLevel { get; }
	int _pPlayerXP { get; }
}
