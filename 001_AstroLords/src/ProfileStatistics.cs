/// <summary>
/// Plain holder for a profile's ranking place, arena wins, base defence and attack counts,
/// destroyed alien bases, captured asteroids and clan name, filled in by ProfileData from the
/// "statistics" block of the command.
/// </summary>
public class ProfileStatistics
{
  public int playerPlace;
  public int arenaWinsNum;
  public int baseSuccessfulDefensesNum;
  public int enemyBaseSuccessfulAttacksNum;
  public int destroyedAlienBasesNum;
  public int capturedAsteroidsNum;
  public string clanName;

  public ProfileStatistics(int playerPlace, int arenaWinsNum, int baseSuccessfulDefensesNum,
    int enemyBaseSuccessfulAttacksNum, int destroyedAlienBasesNum, int capturedAsteroidsNum, string ClanName)
  {
    this.playerPlace = playerPlace;
    this.arenaWinsNum = arenaWinsNum;
    this.baseSuccessfulDefensesNum = baseSuccessfulDefensesNum;
    this.enemyBaseSuccessfulAttacksNum = enemyBaseSuccessfulAttacksNum;
    this.destroyedAlienBasesNum = destroyedAlienBasesNum;
    this.capturedAsteroidsNum = capturedAsteroidsNum;
    clanName = ClanName;
  }
}
